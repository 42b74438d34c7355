/*
 * A WebBrowser that reports every message offered for preprocessing as already handled, and that
 * keeps the usual Dispose order.
 */
using System.Windows.Forms;
using System.Security.Permissions;
using System.Windows.Forms.Design;
using System.Runtime.ExceptionServices;

namespace SoftwareUpdate
{
    public class SUWebBrowser : System.Windows.Forms.WebBrowser
    {
        public SUWebBrowser()
        {
        }

        public override bool PreProcessMessage(ref Message msg)
        {
            // Returning true tells the message loop the message is done, so the base keyboard
            // preprocessing is skipped.
            return true;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
