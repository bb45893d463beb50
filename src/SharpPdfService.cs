/*
 * Lays out a PDF report with the sharpPDF library, keeping a vertical cursor (_currentHeight) that
 * starts at 95% of the page height on each new page and is lowered as the header, table titles and
 * rows are placed. The calls must run in order: CreateNewDocument, AddPage, then AddHeader and
 * CreateTable, one AddRow per row, AddTableToCurrentPage, and finally SaveDocument. The two fit
 * checks compare the cursor with fixed fractions of the page height, so a caller can decide when
 * to add a page. AddRow only collects rows, and the whole table is drawn once, at the height saved
 * when it was created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using sharpPDF;
using sharpPDF.Enumerators;

public class SharpPdfService : PdfCreatorService
{
    private pdfDocument _pdfDocument;
    private List<pdfPage> _pdfPages;
    private pdfTable _myTable;

    private int _currenPageIndex;

    private int _pageWidth;
    private int _pageHeight;

    private int _tableX;
    private int _currentHeight;
    private int _tableCreationHeight;

    /// <summary>
    /// Five percent of the page height, rounded by Convert.ToInt16; for an 842-unit page this is
    /// 42.1, giving 42.
    /// </summary>
    private int _heightRequiredForTable
    {
        get
        {
            return Convert.ToInt16(this._pageHeight * 0.05f);
        }
    }

    /// <summary>
    /// Three percent of the page height; for an 842-unit page, 25.26 rounds to 25, which is the
    /// amount AddRow lowers the cursor per row.
    /// </summary>
    private int _heightRequiredForTableRow
    {
        get
        {
            return Convert.ToInt16(this._pageHeight * 0.03f);
        }
    }




    /// <summary>
    /// A new table needs the cursor above five times the 5% unit, that is 25% of the page; on an
    /// 842-unit page 42 × 5 = 210, so a cursor at 210 or lower fails.
    /// </summary>
    bool PdfCreatorService.IsTableCanFitOnCurrentPage()
    {
        if (this._currentHeight <= this._heightRequiredForTable * 5)
            return false;

        return true;
    }

    /// <summary>
    /// A row needs the cursor above four row heights, 12% of the page; on an 842-unit page that is
    /// 25 × 4 = 100.
    /// </summary>
    bool PdfCreatorService.IsRowCanFitOnCurrentPage()
    {
        if (this._currentHeight <= this._heightRequiredForTableRow * 4)
            return false;

        return true;
    }

    void PdfCreatorService.CreateNewDocument(string title, string author)
    {
        this._pdfDocument = new pdfDocument(title, author);
        this._pdfPages = new List<pdfPage>();

        // Starts at -1 so that the first AddPage increments it to 0, the index of that page in
        // _pdfPages.
        this._currenPageIndex = -1;
    }

    void PdfCreatorService.AddPage(int width, int height)
    {
        pdfPage tempPage = this._pdfDocument.addPage(height, width); // to show as landscape swipe that parametrs
        this._pdfPages.Add(tempPage);
        this._currenPageIndex++;

        // Dimensions are read back from the created page, so every later percentage position
        // follows the page as the library built it, not the raw arguments.
        this._pageWidth = tempPage.width;
        this._pageHeight = tempPage.height;

        int tableHeight = Convert.ToInt16(this._pageHeight * 0.05f);

        // Writes the 1-based page number right-aligned across the full width at 5% of the page
        // height.
        this._pdfPages[this._currenPageIndex].addParagraph((this._currenPageIndex + 1).ToString(), 0, tableHeight, predefinedFont.csHelveticaBoldOblique, 12, this._pageWidth, 1, predefinedAlignment.Right);

        this._tableX = Convert.ToInt16(this._pageWidth * 0.1f);
        // Resets the cursor for the fresh page; the header and table steps lower it from here.
        this._currentHeight = Convert.ToInt16(this._pageHeight * 0.95f);

        Debug.Log(string.Format("Page width: {0}, height: {1}", _pageWidth, _pageHeight));
    }

    string PdfCreatorService.SaveDocument(string path, string docName)
    {
        // Any existing file at this path is deleted before writing. The document reference is
        // cleared afterwards, so CreateNewDocument must run again before more pages are added.
        string fullPath = path + "/" + docName;
        if (System.IO.File.Exists(fullPath))
            System.IO.File.Delete(fullPath);

        _pdfDocument.createPDF(fullPath);

        _pdfDocument = null;

        return fullPath;
    }

    /// <summary>
    /// Fills a Gainsboro band starting at 67.5% of the page height, writes the header at 75% and
    /// the user line at 70% with a font 70% of size (12 becomes 8.4, then 8), then moves the cursor
    /// to 65%, below the band's start.
    /// </summary>
    void PdfCreatorService.AddHeader(string header, string userName, int size)
    {
        int boxX = 0;
        int boxY = Convert.ToInt16(this._pageHeight * 0.675f);
        int boxW = this._pageWidth;
        // The height passed is the band's Y plus 12.5% of the page, so on an 842-unit page boxY is
        // 568 and boxH is 568 + 105 = 673.
        int boxH = boxY + Convert.ToInt16(this._pageHeight * 0.125f);
        _pdfPages[_currenPageIndex].drawRectangle(boxX, boxY, boxW, boxH, predefinedColor.Gainsboro, predefinedColor.Gainsboro);

        int headerY = Convert.ToInt16(this._pageHeight * 0.75f);
        this._pdfPages[this._currenPageIndex].addParagraph(header, 0, headerY, predefinedFont.csHelveticaBoldOblique, size, this._pageWidth, 1, predefinedAlignment.Right);

        headerY = Convert.ToInt16(this._pageHeight * 0.70f);
        this._pdfPages[this._currenPageIndex].addParagraph("User: " + userName, 0, headerY, predefinedFont.csHelveticaBoldOblique, Convert.ToInt16(size * 0.7f), this._pageWidth, 1, predefinedAlignment.Right);

        this._currentHeight = Convert.ToInt16(this._pageHeight * 0.65f);
    }

    void PdfCreatorService.AddImage(string imagePath, float xInPercent, float yInPercent, float textureWidth, float textureHeight)
    {
        // Writes the brand text in 48-point type, right-aligned at 90% of the page height, with a
        // 15-point mark left-aligned at 63.5% of the width and 92.5% of the height.
        int xDalvirel = Convert.ToInt16(this._pageWidth * 0.635f);

        int yDalvirel = Convert.ToInt16(this._pageHeight * 0.90f);

        int yTm = Convert.ToInt16(this._pageHeight * 0.925f);

        this._pdfPages[this._currenPageIndex].addParagraph("DALVIREL", 0, yDalvirel, predefinedFont.csHelveticaBoldOblique, 48, this._pageWidth, 1, predefinedAlignment.Right);
        this._pdfPages[this._currenPageIndex].addParagraph("TM", xDalvirel, yTm, predefinedFont.csHelveticaBoldOblique, 15, this._pageWidth, 1, predefinedAlignment.Left);
    }

    void PdfCreatorService.CreateTable(string date, string clubName, List<string> headers = null)
    {
        this._myTable = new pdfTable();
        this._myTable.borderSize = 1;
        this._myTable.borderColor = predefinedColor.Black;

        // Each drop happens even when the date or club name is empty, so the table top always ends
        // up about 15% of the page height below the cursor's position on entry.
        this._currentHeight -= Convert.ToInt16(this._pageHeight * 0.1f);
        if (!string.IsNullOrEmpty(date))
            this._pdfPages[this._currenPageIndex].addParagraph(date, this._tableX, this._currentHeight, predefinedFont.csHelveticaBoldOblique, 18, this._pageWidth, 1, predefinedAlignment.Left);
        this._currentHeight -= Convert.ToInt16(this._pageHeight * 0.025f);
        if (!string.IsNullOrEmpty(clubName))
            this._pdfPages[this._currenPageIndex].addParagraph(clubName, this._tableX, this._currentHeight, predefinedFont.csHelveticaBoldOblique, 18, this._pageWidth, 1, predefinedAlignment.Left);
        this._currentHeight -= Convert.ToInt16(this._pageHeight * 0.025f);

        // Null headers throw only after the date and club lines have already been written to the
        // page. Every column gets the same fixed width of 62 and right alignment.
        if (headers != null)
            foreach (string tempHeader in headers)
                this._myTable.tableHeader.addColumn(new pdfTableColumn(tempHeader, predefinedAlignment.Right, 62));
        else
            throw new Exception("Table headers null");

        // Remembers the table's top; AddTableToCurrentPage places the table here, wherever the
        // cursor has moved since.
        this._tableCreationHeight = this._currentHeight;
    }

    void PdfCreatorService.AddRow(List<string> data)
    {
        pdfTableRow myRow = this._myTable.createRow();
        // Reads one value per header column. A data list shorter than the column count throws from
        // the list indexer, and extra values are ignored.
        for (int i = 0; i < this._myTable.tableHeader.columnsCount; i++)
            myRow[i].columnValue = data[i];
        this._myTable.addRow(myRow);

        // The cursor drops by one row height even though nothing is drawn yet, so
        // IsRowCanFitOnCurrentPage reflects the rows collected so far.
        this._currentHeight -= this._heightRequiredForTableRow;
    }

    void PdfCreatorService.AddTableToCurrentPage()
    {
        Debug.Log(string.Format("Add table x:{0} y:{1}", _tableX, _tableCreationHeight));
        // Row styles and padding are applied at placement time, giving alternating white and
        // Gainsboro row backgrounds.
        this._myTable.rowStyle = new pdfTableRowStyle(predefinedFont.csHelveticaBold, 8, predefinedColor.Black, predefinedColor.White);
        this._myTable.alternateRowStyle = new pdfTableRowStyle(predefinedFont.csHelveticaBold, 8, predefinedColor.Black, predefinedColor.Gainsboro);
        this._myTable.cellpadding = 10;
        this._pdfPages[this._currenPageIndex].addTable(this._myTable, this._tableX, this._tableCreationHeight);
    }
}
