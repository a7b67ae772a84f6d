/*
 * Declares the few Excel COM automation members that the program calls, as embedded interop types:
 * ComImport with TypeIdentifier lets the runtime match each interface to Excel's own type by its
 * Guid, so no separate interop assembly is needed. Data takes a fixed path through them.
 * Workbooks.Open loads a file. _Workbook.Sheets and the Sheets indexer pick a sheet.
 * _Worksheet.Cells gives a Range, and the Range indexer reads or writes single cells as VARIANTs
 * surfaced as dynamic. _Workbook.Save and Close finish the work. Each member binds to Excel
 * through its DispId, and InternalCall means the runtime provides the body.
 */
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Represents a Microsoft.Office.Interop.Excel.Range interop.
    /// </summary>
    [System.Runtime.InteropServices.Guid("00020846-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface Range : System.Collections.IEnumerable
    {
        
        /// <summary>
        /// DispId 0 is the COM default member, so this indexer calls Range's default property, and
        /// IndexerName gives it the metadata name _Default. Both indexes are object VARIANTs, so a
        /// caller can pass row and column numbers. Excel counts them from 1: on a Cells range, [2,
        /// 3] is cell C2. Range is declared IDispatch-only, so calls are dispatched by DispId
        /// rather than through a vtable slot.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        [System.Runtime.InteropServices.DispId(0)]
        dynamic this[[System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object RowIndex, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object ColumnIndex]
        {
            // The result comes back as a VARIANT and is typed dynamic, so any member used on it is
            // late-bound and only checked at run time.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(0)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            
            // Assigning through the indexer passes the right-hand value as a VARIANT. Both indexes
            // are still optional, so a caller may supply fewer than two.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(0)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.Optional()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }
    }
    
    /// <summary>
    /// Represents a Microsoft.Office.Interop.Excel.Sheets interop.
    /// </summary>
    [System.Runtime.InteropServices.Guid("000208D7-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface Sheets : System.Collections.IEnumerable
    {
        
        /// <summary>
        /// DispId 118 on the Sheets collection, read-only; the result is the number of sheets,
        /// which is the largest valid numeric index given that indexes start at 1.
        /// </summary>
        [System.Runtime.InteropServices.DispId(118)]
        int Count
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(118)]
            get;
        }
        
        /// <summary>
        /// Index is marshalled as a VARIANT, so Excel takes either a 1-based position or a sheet
        /// name. The getter returns the sheet as an IDispatch pointer typed dynamic, which a caller
        /// can cast to _Worksheet; the cast goes through COM by that interface's Guid.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("_Default")]
        [System.Runtime.InteropServices.DispId(0)]
        dynamic this[[System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Index]
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(0)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            get;
        }
    }
    
    /// <summary>
    /// Represents a Microsoft.Office.Interop.Excel.Workbooks interop.
    /// </summary>
    [System.Runtime.InteropServices.Guid("000208DB-0000-0000-C000-000000000046")]
    [System.Reflection.DefaultMemberAttribute("_Default")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface Workbooks : System.Collections.IEnumerable
    {
        
        /// <summary>
        /// LCIDConversion(15) makes the runtime insert the current locale ID as unmanaged argument
        /// 15. Counting from 0, that is after Filename and the 14 optional VARIANTs, so it is the
        /// final argument. When C# callers omit an optional object argument here, the compiler
        /// passes Type.Missing, and Excel then applies its own default for that argument. Filename
        /// goes across as a BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.LCIDConversionAttribute(15)]
        [System.Runtime.InteropServices.DispId(1923)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Workbook Open([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Filename, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object UpdateLinks, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object ReadOnly, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Format, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Password, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object WriteResPassword, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object IgnoreReadOnlyRecommended, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Origin, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Delimiter, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Editable, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Notify, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Converter, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object AddToMru, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Local, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object CorruptLoad);
    }
    
    /// <summary>
    /// Represents a Microsoft.Office.Interop.Excel._Workbook interop.
    /// </summary>
    [System.Runtime.InteropServices.Guid("000208DA-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface _Workbook
    {
        
        /// <summary>
        /// LCIDConversion(3) places the locale ID after SaveChanges, Filename and RouteWorkbook, so
        /// it is the fourth unmanaged argument. All three managed arguments are optional VARIANTs;
        /// leaving out SaveChanges leaves the choice to Excel.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.LCIDConversionAttribute(3)]
        [System.Runtime.InteropServices.DispId(277)]
        void Close([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object SaveChanges, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Filename, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Optional, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object RouteWorkbook);
        
        /// <summary>
        /// LCIDConversion(0) makes the locale ID the first argument, and here the only one, since
        /// Save takes no managed parameters. It writes the workbook back to its current file.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(283)]
        [System.Runtime.InteropServices.LCIDConversionAttribute(0)]
        void Save();
        
        /// <summary>
        /// Returns the workbook's sheet collection as a Sheets interface pointer, which is the way
        /// from an opened workbook down to a single sheet.
        /// </summary>
        [System.Runtime.InteropServices.DispId(485)]
        Sheets Sheets
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(485)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
    
    /// <summary>
    /// Represents a Microsoft.Office.Interop.Excel._Worksheet interop.
    /// </summary>
    [System.Runtime.InteropServices.Guid("000208D8-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface _Worksheet
    {
        
        /// <summary>
        /// DispId 110 for both accessors; the sheet name crosses as a BSTR in each direction.
        /// </summary>
        [System.Runtime.InteropServices.DispId(110)]
        string Name
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(110)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            
            // Setting this renames the sheet inside Excel. Excel applies its own rules for sheet
            // names, so an assignment can fail at run time with a COM error.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(110)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Returns a Range over every cell of the sheet. Index it as Cells[row, column] through
        /// Range's default indexer to reach one cell.
        /// </summary>
        [System.Runtime.InteropServices.DispId(238)]
        Range Cells
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(238)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
}
