using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AbCommons.Enums;
using DradeRia;

namespace ReportDriver
{
    /// <summary>
    /// A program that reports an exception with DradeRia as its callers do, and works the open
    /// dialog like a user. Usage: ReportDriver.exe report|update "exception message" step...
    /// with the steps set:control=text, click:control and print:control; each prints what it did.
    /// A dialog still open when the steps are done is closed.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            BugReportManager manager = new BugReportManager("SSD Fresh", 1.2f, LicenseTypeEnum.Shareware, new AbFlexTrans.AbFlexTrans().GetStandardLanguage(), true);
            manager.UserTriggeredUpdate += (sender, e) => Console.WriteLine("update started");
            Queue<string> steps = new Queue<string>(args.Skip(2));
            Timer timer = new Timer { Interval = 300 };
            timer.Tick += (sender, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (form == null)
                    return;
                if (steps.Count == 0)
                {
                    form.Close();
                    return;
                }
                string[] step = steps.Dequeue().Split(new[] { ':' }, 2);
                string[] target = step[1].Split(new[] { '=' }, 2);
                Control control = form.Controls.Find(target[0], true).Single();
                if (step[0] == "set")
                    control.Text = target[1];
                else if (step[0] == "click")
                    ((Button)control).PerformClick();
                Console.WriteLine(form.Name + " " + step[0] + " " + target[0] + (step[0] == "print" ? ": " + control.Text : ""));
            };
            timer.Start();
            try
            {
                throw new InvalidOperationException(args[1]);
            }
            catch (Exception e)
            {
                manager.Show(e, args[0] == "update");
            }
            Console.WriteLine("done");
        }
    }
}
