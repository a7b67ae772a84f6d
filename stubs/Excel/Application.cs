// Stand-in for Microsoft Excel: Excel (and its COM server behind Microsoft.Office.Interop.Excel) cannot be
// had here, so these managed classes implement the interop interfaces that formIsadg and IsadgElement use
// (src/Microsoft.Office.Interop.Excel/Excel.cs) and do the work on the .xlsx file through ClosedXML.
// Only what the callers call: open, sheets, cells' Value and Font.Bold, assignment to a cell, save, close, quit.
using System.Collections;
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public interface Workbook : _Workbook
    {
    }

    public class Application
    {
        public bool Visible;
        private readonly XlWorkbooks workbooks = new XlWorkbooks();

        public Workbooks Workbooks
        {
            get { return workbooks; }
        }

        /// <summary>Ferme sans les enregistrer les classeurs encore ouverts.</summary>
        public void Quit()
        {
            foreach (XlWorkbook workbook in workbooks.Opened.ToArray())
            {
                workbook.Close(false, null, null);
            }
        }
    }

    public class XlWorkbooks : Workbooks
    {
        internal readonly List<XlWorkbook> Opened = new List<XlWorkbook>();

        /// <summary>
        /// Only Filename is used here. Excel honours ReadOnly, Password and the other arguments,
        /// which this stub ignores.
        /// </summary>
        Workbook Workbooks.Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            XlWorkbook workbook = new XlWorkbook(this, new XLWorkbook(Filename));
            Opened.Add(workbook);
            return workbook;
        }

        public IEnumerator GetEnumerator()
        {
            return Opened.GetEnumerator();
        }
    }

    public class XlWorkbook : Workbook
    {
        private readonly XlWorkbooks workbooks;
        private readonly XLWorkbook file;

        internal XlWorkbook(XlWorkbooks workbooks, XLWorkbook file)
        {
            this.workbooks = workbooks;
            this.file = file;
        }

        public Sheets Sheets
        {
            get { return new XlSheets(file); }
        }

        public void Save()
        {
            file.Save();
        }

        /// <summary>Comme Excel : SaveChanges vrai enregistre avant de fermer ; absent ou faux, les changements se perdent.</summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            // An omitted SaveChanges drops the changes here, whereas Excel asks the user.
            if (SaveChanges is bool save && save)
            {
                file.Save();
            }
            file.Dispose();
            workbooks.Opened.Remove(this);
        }
    }
}
