using System;
using System.Windows.Forms;
using HammerHeadV3XCustomerFWU;

namespace MelriZa
{
    /// <summary>
    /// Runs the updater's pages one after another: Form_Main, then Form_Success when Form_Main
    /// closes with NextPage set to FormCongratulation. Any other close ends the program.
    /// </summary>
    public class appContextDevice : ApplicationContext
    {
        public appContextDevice(string[] args)
        {
            ShowPage(new Form_Main());
        }

        private void ShowPage(Form page)
        {
            page.FormClosed += Page_FormClosed;
            page.Show();
        }

        private void Page_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (sender is Form_Main && Common.NextPage == PageIndex.FormCongratulation)
            {
                ShowPage(new Form_Success());
            }
            else
            {
                ExitThread();
            }
        }
    }
}
