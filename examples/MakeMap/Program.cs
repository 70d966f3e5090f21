/*
 * Builds the order map in memory, saves it through axMapFile, then builds a service configuration
 * with one job and one schedule and saves it beside the map. Main does the two saves in that
 * order, so the map file can exist without its configuration if the second save fails.
 */
using System;
using System.IO;
using axTrans.Map;
using axTrans.Service;

namespace MakeMap
{
    // Builds one map through the library: orders.txt (one order a line: number,date,customer)
    // to an X12 document, one BEG/N1 pair per order, and saves it as orders.xmp, with an xtran.xts
    // that has the service run it every minute.
    public static class Program
    {
        public static axMap MakeMap()
        {
            axMap map = new axMap();

            axMapFileMsg input = new axMapFileMsg(axSourceType.File, axTransType.Txt);
            input.Name = "Orders";
            input.DataPath = @".\orders.txt";
            axMapSegment line = new axMapSegment("Order line", "");
            line.EndTag = "#10";
            axMapElement number = new axMapElement("Number");
            number.EndTag = ",";
            axMapElement date = new axMapElement("Date");
            date.EndTag = ",";
            axMapElement customer = new axMapElement("Customer");
            line.Add(number);
            line.Add(date);
            line.Add(customer);
            input.Add(line);
            map.Add(input);

            axMapFileMsg output = new axMapFileMsg(axSourceType.File, axTransType.X12);
            output.Name = "Purchase orders";
            output.RootType = axRootType.Output;
            output.DataPath = @".\orders.x12";
            output.SegmentSep = "~#10";
            output.ElementSep = "*";
            output.SubElementSep = ">";
            axMapSegment beg = new axMapSegment("Order", "BEG");
            axMapElement begPurpose = new axMapElement("Purpose");
            begPurpose.Mandatory = true;
            begPurpose.Format = "=value(00)";
            axMapElement begNumber = new axMapElement("Order number");
            axMapElement begDate = new axMapElement("Order date");
            beg.Add(begPurpose);
            beg.Add(begNumber);
            beg.Add(begDate);
            axMapSegment n1 = new axMapSegment("Buyer", "N1");
            axMapElement n1Code = new axMapElement("Entity code");
            n1Code.Mandatory = true;
            n1Code.Format = "=value(BY)";
            axMapElement n1Name = new axMapElement("Name");
            n1.Add(n1Code);
            n1.Add(n1Name);
            beg.Add(n1);
            output.Add(beg);
            map.Add(output);

            // Mappings are made last, linking each input element to an output element by that
            // element's Id.
            number.AddMapping(begNumber.Id);
            date.AddMapping(begDate.Id);
            customer.AddMapping(n1Name.Id);
            return map;
        }

        public static int Main(string[] args)
        {
            // With no argument, the map goes to orders.xmp in the current directory.
            string file = args.Length > 0 ? args[0] : "orders.xmp";
            axMapFile.Save(file, MakeMap());
            Console.WriteLine("Saved " + file);

            // xtran.xts beside the map: the service (xtransvc) runs the map every minute.
            axSvcTransJobConfig job = new axSvcTransJobConfig();
            job.Name = "Orders to X12";
            // Only the file name is stored, because the configuration is written to the map's own
            // directory below.
            job.MapFile = Path.GetFileName(file);
            axSvcScheduleConfig schedule = new axSvcScheduleConfig();
            schedule.Name = "Every minute";
            schedule.ScheduleType = axScheduleType.Interval;
            schedule.Hours = 0;
            schedule.Minutes = 1;
            // The schedule names its job by the Name string, so this copy must come after the
            // job's name is set above.
            schedule.TriggerJob = job.Name;
            axSvcConfig config = new axSvcConfig();
            config.Add(job);
            config.Add(schedule);
            // GetFullPath comes first because a bare name such as "orders.xmp" has an empty
            // directory part.
            string xts = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(file)), "xtran.xts");
            // Save sets config.FileName to this path once the bytes are written and wraps any
            // failure in axSvcException. A failure during serialisation leaves an existing
            // xtran.xts unchanged.
            axSvcConfigFile.Save(xts, config);
            Console.WriteLine("Saved " + xts);
            return 0;
        }
    }
}
