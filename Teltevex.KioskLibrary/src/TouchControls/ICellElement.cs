namespace Teltevex.KioskLibrary.TouchControls
{
    interface ICellElement
    {
        //The cell width property allows the option to define column width priorities
        string CellWidth { get; set; }
        /// <summary>
        /// DarkCell picks the darker background for a table cell.
        /// </summary>
        bool DarkCell { get; set; }
    }
}
