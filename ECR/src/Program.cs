/*
 * Application entry point. It creates the single Communication object and stores it on
 * Module.Instance before the main form starts, so every form can reach it through that shared
 * instance. An ObjectDisposedException escaping the message loop ends the application instead of
 * crashing it.
 */
using System;
using System.Windows.Forms;
using EleCasRegCom;

namespace ECR
{
    static class Program
    {
        /// <summary>
        /// Glavna ulazna tačka aplikacije.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                Communication comm = new Communication();
                // Must come before Application.Run, because the forms read this object while they
                // are constructed and running.
                Module.Instance.CommunicationObject = comm;

                Application.Run(new fMainForm());
            }
            catch (ObjectDisposedException)
            {
                Application.Exit();
            }

        }

    }
}
