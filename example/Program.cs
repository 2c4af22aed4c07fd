/*
 * Runs one web icon through insert, list, update, read-back and delete with a single WebIcon
 * object, and prints after each call whether that object's Result holds an exception. Print is
 * called straight after each step because Result keeps only the last call's outcome. The Id
 * returned by the insert feeds every later step.
 */
using System;
using System.Data;
using MIROLIX.Core.DataAccess;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;

namespace MIROLIX.Core.Example
{
    /// <summary>
    /// Uses the library as the web application does: one web icon inserted, listed, updated,
    /// read back and deleted, with the Result of every step printed.
    /// </summary>
    public static class Program
    {
        private static void Print(string step, FluxResult result)
        {
            Console.WriteLine("{0}: {1}", step, result.Exception == null ? "ok" : "failed, " + result.Exception.Message);
        }

        public static int Main()
        {
            WebIcon webIcon = new WebIcon();

            CoreWebIcon icon = webIcon.InsertOne(new CoreWebIcon { WebIcon = "fa-home", Name = "Home", CreatedRecord = DateTime.Now, UserRecord = "example" });
            Print("InsertOne", webIcon.Result);
            // Without an inserted icon there is no Id for the later steps, so the run ends here
            // with exit code 1.
            if (icon == null)
                return 1;
            Console.WriteLine("  new id {0}", icon.Id);

            DataTable all = webIcon.SelectAll();
            Print("SelectAll", webIcon.Result);
            foreach (DataRow row in all.Rows)
                Console.WriteLine("  {0} {1} {2}", row["Id"], row["WebIcon"], row["Name"]);

            icon.Name = "Home page";
            icon.UpdatedRecord = DateTime.Now;
            icon.LastUserRecord = "example";
            webIcon.UpdateOne(icon);
            Print("UpdateOne", webIcon.Result);

            CoreWebIcon read = webIcon.SelectOne(icon.Id);
            Print("SelectOne", webIcon.Result);
            Console.WriteLine("  {0} {1} {2} updated by {3}", read.Id, read.WebIcon, read.Name, read.LastUserRecord);

            webIcon.DeleteOne(icon.Id);
            Print("DeleteOne", webIcon.Result);

            // Reads the deleted Id again only to print how the lookup ends; the returned icon is
            // not used.
            webIcon.SelectOne(icon.Id);
            Print("SelectOne after delete", webIcon.Result);
            return 0;
        }
    }
}
