// Stand-in for Microsoft Excel (not to be had here): skeleton, filled by the ISAD(G) folders work.
using System;

namespace Microsoft.Office.Interop.Excel
{
    public interface Workbook : _Workbook
    {
    }

    public class Application
    {
        public bool Visible;

        public Workbooks Workbooks
        {
            get { throw new NotImplementedException(); }
        }

        public void Quit()
        {
        }
    }
}
