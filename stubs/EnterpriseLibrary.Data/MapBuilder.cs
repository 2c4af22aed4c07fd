// Stands in for the Enterprise Library data block (Microsoft.Practices.EnterpriseLibrary.Data):
// the row mapper and its builder, mapping each public property from the column of its name.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using System.Reflection;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public interface IRowMapper<TResult>
    {
        TResult MapRow(IDataRecord row);
    }

    public static class MapBuilder<TResult> where TResult : new()
    {
        public static IMapBuilderContext<TResult> MapAllProperties()
        {
            return new MapBuilderContext<TResult>();
        }
    }

    public interface IMapBuilderContext<TResult>
    {
        IMapBuilderContext<TResult> DoNotMap<TMember>(Expression<Func<TResult, TMember>> propertySelector);

        IRowMapper<TResult> Build();
    }

    internal class MapBuilderContext<TResult> : IMapBuilderContext<TResult>, IRowMapper<TResult> where TResult : new()
    {
        private readonly List<PropertyInfo> properties = new List<PropertyInfo>();

        public MapBuilderContext()
        {
            foreach (PropertyInfo property in typeof(TResult).GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (property.CanWrite && property.GetIndexParameters().Length == 0)
                    properties.Add(property);
        }

        public IMapBuilderContext<TResult> DoNotMap<TMember>(Expression<Func<TResult, TMember>> propertySelector)
        {
            MemberExpression member = propertySelector.Body as MemberExpression;
            if (member == null)
                throw new ArgumentException("The selector must name a property.", "propertySelector");
            properties.RemoveAll(p => p.Name == member.Member.Name);
            return this;
        }

        /// <summary>
        /// Returns this same context, so its property list stays open to DoNotMap after Build;
        /// Enterprise Library returns a separate row mapper object.
        /// </summary>
        public IRowMapper<TResult> Build()
        {
            return this;
        }

        public TResult MapRow(IDataRecord row)
        {
            TResult result = new TResult();
            foreach (PropertyInfo property in properties)
            {
                // GetOrdinal throws when the row has no column of the property's name.
                object value = row.GetValue(row.GetOrdinal(property.Name));
                property.SetValue(result, Convert(value, property.PropertyType));
            }
            return result;
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || value is DBNull)
                return null;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
                return value;
            if (target == typeof(Guid))
                return Guid.Parse(value.ToString());
            if (target.IsEnum)
                return Enum.ToObject(target, value);
            return System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
