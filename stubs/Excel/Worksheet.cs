// Stand-in for Microsoft Excel: Excel cannot be had here (see Application.cs). Sheets, worksheets and cells
// of a workbook opened by the stand-in, read and written through ClosedXML.
using System.Collections;
using System.Linq;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class XlSheets : Sheets
    {
        private readonly XLWorkbook file;

        internal XlSheets(XLWorkbook file)
        {
            this.file = file;
        }

        public int Count
        {
            get { return file.Worksheets.Count; }
        }

        /// <summary>Feuille par son numéro (à partir de 1) ou par son nom.</summary>
        dynamic Sheets.this[object Index]
        {
            get { return new XlWorksheet(Index is string name ? file.Worksheet(name) : file.Worksheet(System.Convert.ToInt32(Index))); }
        }

        public IEnumerator GetEnumerator()
        {
            return file.Worksheets.Select(sheet => new XlWorksheet(sheet)).GetEnumerator();
        }
    }

    public class XlWorksheet : _Worksheet
    {
        private readonly IXLWorksheet sheet;

        internal XlWorksheet(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public string Name
        {
            get { return sheet.Name; }
            set { sheet.Name = value; }
        }

        public Range Cells
        {
            get { return new XlRange(sheet); }
        }
    }

    /// <summary>Les cellules d'une feuille : Cells[ligne, colonne] rend la cellule, Cells[ligne, colonne] = valeur l'écrit.</summary>
    public class XlRange : Range
    {
        private readonly IXLWorksheet sheet;

        internal XlRange(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        dynamic Range.this[object RowIndex, object ColumnIndex]
        {
            get { return new XlCell(Cell(RowIndex, ColumnIndex)); }
            set { new XlCell(Cell(RowIndex, ColumnIndex)).Value = value; }
        }

        private IXLCell Cell(object row, object column)
        {
            return sheet.Cell(System.Convert.ToInt32(row), System.Convert.ToInt32(column));
        }

        public IEnumerator GetEnumerator()
        {
            return sheet.CellsUsed().Select(cell => new XlCell(cell)).GetEnumerator();
        }
    }

    public class XlCell
    {
        private readonly IXLCell cell;

        internal XlCell(IXLCell cell)
        {
            this.cell = cell;
            Font = new XlFont(cell);
        }

        public XlFont Font { get; }

        /// <summary>Comme Excel : null pour une cellule vide, double pour un nombre, DateTime, bool, sinon le texte.</summary>
        public object Value
        {
            get
            {
                XLCellValue value = cell.Value;
                switch (value.Type)
                {
                    case XLDataType.Blank: return null;
                    case XLDataType.Boolean: return value.GetBoolean();
                    case XLDataType.Number: return value.GetNumber();
                    case XLDataType.DateTime: return value.GetDateTime();
                    default: return value.ToString();
                }
            }
            set { cell.Value = XLCellValue.FromObject(value, null); }
        }
    }

    public class XlFont
    {
        private readonly IXLCell cell;

        internal XlFont(IXLCell cell)
        {
            this.cell = cell;
        }

        public bool Bold
        {
            get { return cell.Style.Font.Bold; }
        }
    }
}
