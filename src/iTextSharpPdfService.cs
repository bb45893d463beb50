/*
 * Builds PDF reports in two independent ways. In the template path, AddAndFillTemplate fills a
 * form template into a numbered temp file listed in _pathList; AddImage, ReplaceTextFieldByImage
 * and DrawRectangles rewrite one listed file through a shared Tmp.pdf, and SaveFinalDocument
 * merges the list in order and deletes the temps. In the table path, CreateDocument opens a
 * landscape A4 document with a PageTemplate page-event handler. Tables are built with CreateTable,
 * AddClubHeader and AddRow and appended by CloseCurrentTable, AddNotes adds a notes box, and
 * CloseDocument finishes the file. The coroutine methods must finish before any call that depends
 * on them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using UnityEngine;
using BaseColor = iTextSharp.text.BaseColor;
using Font = iTextSharp.text.Font;
using Rectangle = iTextSharp.text.Rectangle;

public class iTextSharpPdfService : IGameExport, IShotHistoryExport
{
    /// <summary>
    /// Subfolders of StreamingAssets that hold the templates and fonts; ReadFileFromStreamingAssets
    /// uses the subfolder only to find the source and caches the copy under the bare file name.
    /// </summary>
    private const string PdfFolder = "TemplatePDFs";
    private const string FontsFolder = "Fonts";
    /// <summary>
    /// File name of the Unicode font that is copied to persistentDataPath; the path of that copy
    /// ends up in _arialUniFontPath.
    /// </summary>
    private const string UniFontName = "arialunicode.ttf";
    /// <summary>
    /// Name passed to every FontFactory.GetFont call; the lookup relies on the font file having
    /// been registered by CreateDocument.
    /// </summary>
    private const string ArialUniFontName = "arialunicodems";

    /// <summary>
    /// Document opened by ChangeMetaData; no writer is attached to it here, and AddPage only breaks
    /// pages on it.
    /// </summary>
    private Document _pdfDoc;

    /// <summary>
    /// Counter that numbers the temp files Temp0.pdf, Temp1.pdf and so on; AddPdfToList raises it
    /// and ClearTempFiles does not reset it, so names keep rising across exports.
    /// </summary>
    private int _lastActivePage;
    /// <summary>
    /// Temp PDFs in merge order; entry i is the file that pageNumber i+1 refers to in AddImage and
    /// ReplaceTextFieldByImage.
    /// </summary>
    private readonly List<string> _pathList;
    private int _startingPage;
    /// <summary>
    /// Page-number offset handed to PageTemplate; it is only read in CreateDocument, so it must be
    /// set before that call.
    /// </summary>
    private int _offsetStartPage;
    /// <summary>
    /// Path of the copied font file, filled in by the callbacks passed to
    /// ReadFileFromStreamingAssets.
    /// </summary>
    private string _arialUniFontPath;
    /// <summary>
    /// Target of the table path; _documentStream is its output and is released in CloseDocument
    /// after the document closes.
    /// </summary>
    private Document _document;
    private FileStream _documentStream;

    public iTextSharpPdfService()
    {
        _pathList = new List<string>();
        _lastActivePage = 0;
    }

    /// <summary>
    /// Shifts the printed page numbers; PageTemplate.OnCloseDocument shows the arithmetic.
    /// </summary>
    public void SetOffsetStartPage(int offset)
    {
        _offsetStartPage = offset;
    }

    /// <summary>
    /// Replaces _pdfDoc with a new, open landscape A4 document that carries the title and author;
    /// any earlier _pdfDoc is dropped without being closed.
    /// </summary>
    public void ChangeMetaData(string title, string author)
    {
        _pdfDoc = new Document(new Rectangle(PageSize.A4.Rotate()));
        _pdfDoc.Open();
        _pdfDoc.AddTitle(title);
        _pdfDoc.AddAuthor(author);
    }

    /// <summary>
    /// Merges the temp files into fullPath, then deletes them and empties the list whether or not
    /// the merge succeeded; the result of MergePDFs is not passed on and the return value is always
    /// empty.
    /// </summary>
    public string SaveFinalDocument(string fullPath)
    {
        MergePDFs(_pathList, fullPath);
        ClearTempFiles();
        return string.Empty;
    }

    /// <summary>
    /// Copies every page of each file, in the order given, into targetPdf, which is created or
    /// truncated first. Any exception stops the copy, closes the reader that is open and yields
    /// false; the document is still closed in finally.
    /// </summary>
    public static bool MergePDFs(IEnumerable<string> fileNames, string targetPdf)
    {
        var result = true;
        using (var stream = new FileStream(targetPdf, FileMode.Create))
        {
            var document = new Document();
            var pdf = new PdfCopy(document, stream);
            PdfReader reader = null;

            try
            {
                document.Open();
                foreach (var file in fileNames)
                {
                    // PdfReader pages are 1-based, hence the loop from 1 to NumberOfPages
                    // inclusive.
                    reader = new PdfReader(file);
                    for (var page = 1; page <= reader.NumberOfPages; page++)
                        pdf.AddPage(pdf.GetImportedPage(reader, page));
                    reader.Close();
                }
            }
            catch (Exception)
            {
                result = false;
                if (reader != null)
                    reader.Close();
            }
            finally
            {
                // Closing the document completes the PdfCopy output; the using then closes the
                // stream.
                if (document != null)
                    document.Close();
            }
        }

        return result;
    }

    /// <summary>
    /// width and height are not read; nothing happens until ChangeMetaData has created _pdfDoc.
    /// </summary>
    public void AddPage(int width, int height)
    {
        _pdfDoc?.NewPage();
    }
    
    /// <summary>
    /// Stamps a JPEG of texture onto page 1 of the pageNumber-th temp file (1-based). Positions and
    /// sizes are fractions of the page: on an 842 × 595 page, x 0.1 and y 0.5 put the image's
    /// lower-left corner at (84.2, 297.5), because PDF coordinates start at the bottom left. The
    /// page is rebuilt in Tmp.pdf and copied back; any exception is logged and leaves the source as
    /// it was.
    /// </summary>
    public void AddImage(int pageNumber, Texture2D texture, float xInPercent, float yInPercent,
        float textureWidthInPercent, float textureHeightInPercent, float borderWidth = 3f)
    {
        // A pageNumber outside 1.._pathList.Count throws here, before the try, so it is not
        // caught.
        var source = _pathList[pageNumber - 1];
        var targetFile = Path.Combine(Application.persistentDataPath, "Tmp.pdf");

        try
        {
            using (var reader = new PdfReader(source))
            {
                using (var fs = new FileStream(targetFile, FileMode.Create))
                {
                    // The new document takes the source's first page size, and only that first
                    // page is drawn back in below, so other pages of the source do not reach the
                    // result.
                    var document = new Document(reader.GetPageSizeWithRotation(1));
                    var writer = PdfWriter.GetInstance(document, fs);
                    document.Open();
                    var image = Image.GetInstance(texture.EncodeToJPG());
                    var ratio = image.Width / image.Height;
                    image.ScaleAbsoluteHeight(document.PageSize.Height * textureHeightInPercent);
                    image.ScaleAbsoluteWidth(document.PageSize.Height * textureHeightInPercent * ratio);
                    // ScaleToFit sets the final size so the image fits inside the width and height
                    // fractions while keeping its aspect ratio. For example, a 400 × 300 image in
                    // a 168.4 × 297.5 box (0.2 and 0.5 of 842 × 595) ends up 168.4 × 126.3.
                    image.ScaleToFit(document.PageSize.Width * textureWidthInPercent,
                        document.PageSize.Height * textureHeightInPercent);
                    image.SetAbsolutePosition(document.PageSize.Width * xInPercent,
                        document.PageSize.Height * yInPercent);
                    image.Border = Rectangle.BOX;
                    image.BorderColor = BaseColor.White;
                    image.BorderWidth = borderWidth;

                    // The imported page goes down first as the background, and the image is drawn
                    // on top of it.
                    var content = writer.DirectContent;
                    var importedPage = writer.GetImportedPage(reader, 1);
                    content.AddTemplate(importedPage, 0, 0);
                    content.AddImage(image);
                    document.Close();
                    writer.Close();
                    texture = null;
                }
            }

            // Tmp.pdf is shared by AddImage, ReplaceTextFieldByImage and DrawRectangles, so these
            // calls must not overlap.
            File.Copy(targetFile, source, true);
            File.Delete(targetFile);
        }
        catch (Exception e)
        {
            AppLog.LogError("Exception during AddImage: " + e.Message);
        }
    }

    /// <summary>
    /// Turns each named form field on the pageNumber-th temp file into a read-only push button that
    /// shows the texture at the same index, stretched to the field's box (icon always scaled, not
    /// proportional). txtFieldNames and textures are paired by index, so textures needs at least as
    /// many entries. A missing field or any other error is logged, and the source file stays
    /// unchanged.
    /// </summary>
    public void ReplaceTextFieldByImage(int pageNumber, string[] txtFieldNames, Texture2D[] textures,
        bool flattering = true)
    {
        var source = _pathList[pageNumber - 1];
        var targetFile = Path.Combine(Application.persistentDataPath, "Tmp.pdf");

        try
        {
            using (var reader = new PdfReader(source))
            {
                using (var fs = new FileStream(targetFile, FileMode.Create))
                {
                    var stamper = new PdfStamper(reader, fs);

                    for (var i = 0; i < txtFieldNames.Length; i++)
                    {
                        // Element 0 is the field's page and elements 1–4 are llx, lly, urx and ury
                        // of its first widget, which become the button's rectangle.
                        var fieldPosition = stamper.AcroFields.GetFieldPositions(txtFieldNames[i]);
                        var buttonField = new PushbuttonField(stamper.Writer, new Rectangle(fieldPosition[1], fieldPosition[2], fieldPosition[3], fieldPosition[4]),
                            txtFieldNames[i])
                        {
                            Layout = PushbuttonField.LAYOUT_ICON_ONLY
                        };
                        var img = Image.GetInstance(textures[i].EncodeToPNG());
                        buttonField.Image = img;
                        buttonField.ScaleIcon = PushbuttonField.SCALE_ICON_ALWAYS;
                        buttonField.ProportionalIcon = false;
                        buttonField.Options = BaseField.READ_ONLY;
                        stamper.AcroFields.ReplacePushbuttonField(txtFieldNames[i], buttonField.Field);
                    }

                    // With flattering true, the form fields, including the new buttons, are merged
                    // into the page content and stop being fields.
                    stamper.FormFlattening = flattering;
                    stamper.Close();
                }
            }

            File.Copy(targetFile, source, true);
            File.Delete(targetFile);
        }
        catch (Exception e)
        {
            AppLog.LogError("Exception during ReplaceTextFieldByImage: " + e.Message);
        }
    }

    /// <summary>
    /// Gives callbackAction a readable path for name under persistentDataPath. If a copy already
    /// exists it is used at once; otherwise the file is read from StreamingAssets/subPath through
    /// WWW and written there first. A write failure is logged and rethrown, which ends the
    /// coroutine without calling the callback.
    /// </summary>
    private IEnumerator ReadFileFromStreamingAssets(string name, string subPath, Action<string> callbackAction)
    {
        var filePath = Application.persistentDataPath + "/" + name;
        if (File.Exists(filePath))
        {
            callbackAction(filePath);
            yield break;
        }

        byte[] bytes = null;
        var pathToFile = "file://" + Application.streamingAssetsPath + "/" + subPath + "/" + name;
        var www = new WWW(pathToFile);

        // Yielding the WWW suspends the coroutine until the read has finished.
        yield return www;
        bytes = www.bytes;

        try
        {
            using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                fs.Write(bytes, 0, bytes.Length);
            }
        }
        catch (Exception ex)
        {
            AppLog.LogException(ex);
            throw;
        }

        callbackAction(filePath);
    }

    /// <summary>
    /// Deletes each listed temp file and logs the ones that fail, then empties the list even if
    /// some deletions failed.
    /// </summary>
    private void ClearTempFiles()
    {
        foreach (var path in _pathList)
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception)
            {
                AppLog.LogError("File " + path + " has not been deleted!");
            }
        }

        _pathList.Clear();
    }

    /// <summary>
    /// Coroutine that fills templateName's form fields with values (field name to text) into
    /// Temp{n}.pdf and lists that file as the next page. The path is listed before the file is
    /// written, so list order follows call order. The font copy must finish before the template
    /// callback runs, because the substitution font is built from _arialUniFontPath.
    /// </summary>
    public IEnumerator AddAndFillTemplate(string templateName, Dictionary<string, string> values,
        bool flattering = true)
    {
        // The name uses the counter before AddPdfToList raises it, so the first call writes
        // Temp0.pdf and leaves _lastActivePage at 1.
        var destinationPath =
            Path.Combine(Application.persistentDataPath, string.Format("Temp{0}.pdf", _lastActivePage));

        AddPdfToList(destinationPath);

        // This class is not a MonoBehaviour, so a throwaway GameObject with CoroutinesTool runs
        // the nested coroutines.
        var behaviour = new GameObject().AddComponent<CoroutinesTool>();

        yield return behaviour.StartCoroutine(
            ReadFileFromStreamingAssets(UniFontName, FontsFolder, path => { _arialUniFontPath = path; }));
        yield return behaviour.StartCoroutine(
            ReadFileFromStreamingAssets(templateName, PdfFolder, pathToTemplate =>
            {
                var reader = new PdfReader(pathToTemplate);
                // The stamper's Close leaves the file stream open in this port of the library; the using closes it.
                using var output = new FileStream(destinationPath, FileMode.Create);
                var stamper = new PdfStamper(reader, output);
                var fields = stamper.AcroFields;

                foreach (var field in values)
                {
                    // An embedded font with Identity-H encoding is registered as a substitute for
                    // characters the field's own font cannot show; it is created again for each
                    // field, and not at all when values is empty.
                    fields.AddSubstitutionFont(BaseFont.CreateFont(_arialUniFontPath, BaseFont.IDENTITY_H,
                        BaseFont.EMBEDDED));
                    fields.SetField(field.Key, field.Value);
                }

                stamper.FormFlattening = flattering;
                stamper.Close();
                reader.Close();
            }));

        // The helper object is destroyed one second later, after both nested coroutines have
        // finished.
        UnityEngine.Object.Destroy(behaviour.gameObject, 1f);
    }

    /// <summary>
    /// Appends a file to the merge list and raises the temp-file counter, so a file added from
    /// outside also shifts the next Temp{n} name.
    /// </summary>
    public void AddPdfToList(string pathToPdf)
    {
        _lastActivePage++;
        _pathList.Add(pathToPdf);
    }

    /// <summary>
    /// Draws filled rectangles, each in its own colour, over page 1 of the temp file listed last.
    /// Coordinates are PDF points measured from the page's bottom-left corner.
    /// </summary>
    public void DrawRectangles(IList<GraphBarInfo> rectangles)
    {
        // With an empty list this indexes -1 and throws before the try.
        var lastPage = _pathList[_pathList.Count - 1];
        var tmpPath = Path.Combine(Application.persistentDataPath, "Tmp.pdf");
        try
        {
            using (var reader = new PdfReader(lastPage))
            {
                // The stamper and its file stream (which this port of the library leaves open) must be
                // disposed before the copy, because disposing them is what writes tmpPath. Errors are swallowed, so a failed draw leaves the page
                // unchanged.
                using (var output = new FileStream(tmpPath, FileMode.Create))
                using (var stamper = new PdfStamper(reader, output))
                {
                    // Over content draws on top of the existing page, so the bars cover the
                    // template's graphics.
                    var overContent = stamper.GetOverContent(1);
                    foreach (var rectangleInfo in rectangles)
                    {
                        var rectangle = new Rectangle(rectangleInfo.llx,
                            rectangleInfo.lly, rectangleInfo.urx, rectangleInfo.ury)
                        {
                            BackgroundColor = rectangleInfo.color
                        };

                        overContent.Rectangle(rectangle);
                    }
                }
            }

            File.Copy(tmpPath, lastPage, true);
            File.Delete(tmpPath);
        }
        catch
        {
            // ignored
        }
    }

    /// <summary>
    /// Coroutine that copies and registers the Unicode font, then opens a landscape A4 document
    /// that writes to pathToDocument, with PageTemplate drawing each page's header and page number.
    /// It must complete before CreateTable, AddRow or AddNotes are called.
    /// </summary>
    public IEnumerator CreateDocument(string pathToDocument, string activityType,
        string activityDate, string username, Texture2D headerImage)
    {
        var coroutinesTool = new GameObject().AddComponent<CoroutinesTool>();
        yield return
            coroutinesTool.StartCoroutine(ReadFileFromStreamingAssets(UniFontName, FontsFolder, path =>
            {
                _arialUniFontPath = path;
            }));
        // Registering the font makes ArialUniFontName resolvable by FontFactory.GetFont, both here
        // and in PageTemplate.
        FontFactory.Register(_arialUniFontPath);
        _document = new Document(PageSize.A4.Rotate());
        _documentStream = new FileStream(pathToDocument, FileMode.Create);
        var writer = PdfWriter.GetInstance(_document, _documentStream);
        // The offset is copied at this point, so later SetOffsetStartPage calls do not change this
        // document.
        writer.PageEvent = new PageTemplate(activityType, activityDate,
            username, headerImage, _offsetStartPage);
        // Margins are left, right, top and bottom; the 50-point top margin leaves room for the
        // three header lines drawn 10, 20 and 30 points below the top of the page.
        _document.SetMargins(15, 15, 50, 15);
        _document.Open();
    }

    /// <summary>
    /// Closing runs PageTemplate.OnCloseDocument, which writes the page numbers, before the stream
    /// is released; _document is not cleared afterwards.
    /// </summary>
    public void CloseDocument()
    {
        if (_document == null)
        {
            throw new Exception("Current document is null");
        }

        _document.Close();
        // This port of the library leaves the document's file stream open.
        _documentStream.Dispose();
    }

    /// <summary>
    /// Starts a full-width table with one column per tableHeaderValues entry. The header rows are
    /// added only on the first call for this service, because _needCreateTableHeader is never set
    /// back; later tables start without them.
    /// </summary>
    public void CreateTable(List<KeyValuePair<string, int>> sectionHeaderValues,
        List<KeyValuePair<string, string>> tableHeaderValues, List<int> separatorsPosIdx)
    {
        if (_document == null)
        {
            throw new Exception("Call CreateDocument before call CreateTable");
        }

        _currentTable = new PdfPTable(tableHeaderValues.Count)
        {
            WidthPercentage = 100,
            SpacingAfter = 0f
        };

        if (_needCreateTableHeader)
        {
            AddTableHeader(sectionHeaderValues, tableHeaderValues, separatorsPosIdx);
            _needCreateTableHeader = false;
        }
    }

    public void CloseCurrentTable()
    {
        if (_currentTable == null)
        {
            throw new Exception("Current table is null");
        }

        if (_document == null)
        {
            throw new Exception("Document is null");
        }

        // The table reaches the document only here, and the cells added so far are laid out at
        // this point.
        _document.Add(_currentTable);
        _currentTable = null;
    }

    /// <summary>
    /// Adds one row on dark gray: 4 blank columns, the club text across NumberOfColumns - 8
    /// columns, then the dispersion text across 4. With 12 columns the spans are 4, 4 and 4; the
    /// middle cell gets a width only when the table has more than 8 columns.
    /// </summary>
    public void AddClubHeader(string clubString, string dispersionString)
    {
        if (_currentTable == null)
        {
            throw new Exception("Current table is null. Create table first.");
        }

        // DefaultCell only shapes cells added from plain content; each cell built below sets its
        // own Border.
        _currentTable.DefaultCell.Border = 0;
        var cell = new PdfPCell
        {
            BackgroundColor = iTextSharp.text.BaseColor.DarkGray,
            HorizontalAlignment = PdfPCell.ALIGN_JUSTIFIED,
            VerticalAlignment = PdfPCell.ALIGN_CENTER,
            MinimumHeight = 15f,
            Colspan = 4,
            Border = 0,
            PaddingBottom = 5f,
            PaddingTop = -1,
        };

        _currentTable.AddCell(cell);

        // In iTextSharp's Font constants, style 1 is bold and 0 is normal, so the club text is
        // bold at size 7 and the dispersion text normal at size 8.
        var font = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 7, 1,
            iTextSharp.text.BaseColor.White);
        var paragraph = new Paragraph(clubString, font)
        {
            Alignment = Element.ALIGN_CENTER
        };

        cell = new PdfPCell
        {
            BackgroundColor = iTextSharp.text.BaseColor.DarkGray,
            HorizontalAlignment = PdfPCell.ALIGN_JUSTIFIED,
            VerticalAlignment = PdfPCell.ALIGN_CENTER,
            MinimumHeight = 15f,
            Colspan = _currentTable.NumberOfColumns - 8,
            Border = 0,
            PaddingBottom = 5f,
            PaddingTop = -1,
        };
        cell.AddElement(paragraph);
        _currentTable.AddCell(cell);

        font = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8, 0,
            iTextSharp.text.BaseColor.White);

        cell = new PdfPCell
        {
            HorizontalAlignment = PdfPCell.ALIGN_JUSTIFIED,
            VerticalAlignment = PdfPCell.ALIGN_CENTER,
            MinimumHeight = 15f,
            Colspan = 4,
            BackgroundColor = iTextSharp.text.BaseColor.DarkGray,
            Border = 0,
            PaddingBottom = 5f,
            PaddingTop = -1
        };

        paragraph = new Paragraph(dispersionString, font)
        {
            Alignment = Element.ALIGN_CENTER
        };

        cell.AddElement(paragraph);
        _currentTable.AddCell(cell);
    }

    /// <summary>
    /// Builds the header rows. sectionHeaderValues needs at least four entries, each a label with a
    /// column span: the first only reserves a blank white span, and the next three are bold labels
    /// on green with a thicker gray left border, the last also bordered on the right. Each
    /// headerValues pair then becomes one gray cell, with the key in bold size 7 over the value in
    /// normal size 6.
    /// </summary>
    private void AddTableHeader(List<KeyValuePair<string, int>> sectionHeaderValues,
        List<KeyValuePair<string, string>> headerValues, List<int> separatorsPosIdx)
    {
        // The float constructor of BaseColor takes channel values from 0 to 1.
        var bgColor = new BaseColor(0.651f, 0.91f, 0.08f);
        var pair = sectionHeaderValues[0];
        var cell = new PdfPCell
        {
            BackgroundColor = iTextSharp.text.BaseColor.White,
            HorizontalAlignment = PdfPCell.ALIGN_JUSTIFIED,
            VerticalAlignment = PdfPCell.ALIGN_CENTER,
            MinimumHeight = 15f,
            Colspan = pair.Value,
            Border = 0,
            PaddingBottom = 5f,
            PaddingTop = -1,
        };
        _currentTable.AddCell(cell);

        pair = sectionHeaderValues[1];
        var font = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8, 1,
            iTextSharp.text.BaseColor.White);
        cell = new PdfPCell();
        var paragraph = new Paragraph(pair.Key, font)
        {
            Alignment = Element.ALIGN_CENTER
        };
        cell.AddElement(paragraph);
        cell.BackgroundColor = bgColor;
        cell.HorizontalAlignment = PdfPCell.ALIGN_JUSTIFIED;
        cell.VerticalAlignment = PdfPCell.ALIGN_CENTER;
        cell.MinimumHeight = 15f;
        cell.Colspan = pair.Value;
        cell.BorderColor = iTextSharp.text.BaseColor.Gray;
        cell.Border = Rectangle.LEFT_BORDER | Rectangle.TOP_BORDER;
        cell.BorderWidthLeft = 1.3f;
        cell.PaddingBottom = 5f;
        cell.PaddingTop = -1;
        _currentTable.AddCell(cell);

        pair = sectionHeaderValues[2];
        cell = new PdfPCell
        {
            HorizontalAlignment = PdfPCell.ALIGN_JUSTIFIED,
            VerticalAlignment = PdfPCell.ALIGN_CENTER,
            MinimumHeight = 15f,
            Colspan = pair.Value,
            BackgroundColor = bgColor,
            BorderColor = iTextSharp.text.BaseColor.Gray,
            Border = Rectangle.LEFT_BORDER | Rectangle.TOP_BORDER,
            BorderWidthLeft = 1.3f,
            PaddingBottom = 5f,
            PaddingTop = -1
        };
        paragraph = new Paragraph(pair.Key, font)
        {
            Alignment = Element.ALIGN_CENTER
        };
        cell.AddElement(paragraph);
        _currentTable.AddCell(cell);

        pair = sectionHeaderValues[3];
        cell = new PdfPCell
        {
            HorizontalAlignment = PdfPCell.ALIGN_JUSTIFIED,
            VerticalAlignment = PdfPCell.ALIGN_CENTER,
            MinimumHeight = 15f,
            Colspan = pair.Value,
            BackgroundColor = bgColor,
            BorderColor = iTextSharp.text.BaseColor.Gray,
            Border = Rectangle.LEFT_BORDER | Rectangle.TOP_BORDER | Rectangle.RIGHT_BORDER,
            BorderWidthLeft = 1.3f,
            BorderWidthTop = 0.3f,
            PaddingBottom = 5f,
            PaddingTop = -1
        };
        paragraph = new Paragraph(pair.Key, font)
        {
            Alignment = Element.ALIGN_CENTER
        };
        cell.AddElement(paragraph);
        _currentTable.AddCell(cell);

        var index = 0;
        bgColor = new BaseColor(221, 221, 221);
        foreach (var pair1 in headerValues)
        {
            var elementFont = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 7, 1,
                iTextSharp.text.BaseColor.Black);
            var secondElementFont = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 6,
                0, iTextSharp.text.BaseColor.Black);
            cell = new PdfPCell
            {
                BackgroundColor = bgColor,
                HorizontalAlignment = PdfPCell.ALIGN_CENTER,
                VerticalAlignment = PdfPCell.ALIGN_MIDDLE,
                MinimumHeight = 30,
                BorderColor = iTextSharp.text.BaseColor.Gray,
                BorderWidthLeft = 0.3f,
                BorderWidthRight = 0.3f,
                BorderWidthTop = 0.3f,
                BorderWidthBottom = 0.3f
            };
            var primaryParagraph = new Paragraph(pair1.Key, elementFont)
            {
                Alignment = Element.ALIGN_CENTER
            };
            var secondaryParagraph = new Paragraph(pair1.Value, secondElementFont)
            {
                Alignment = Element.ALIGN_CENTER
            };
            cell.AddElement(primaryParagraph);
            cell.AddElement(secondaryParagraph);

            // Indexes listed in separatorsPosIdx count from 0 across the header cells; those cells
            // get a 1.3 left border instead of 0.3, marking group boundaries.
            if (separatorsPosIdx.Contains(index))
            {
                cell.BorderWidthLeft = 1.3f;
            }

            cell.PaddingTop = -2;
            _currentTable.AddCell(cell);
            index++;
        }

        // Every row completed so far becomes a header row, repeated at the top of each page the
        // table continues on; when the four spans add up to the column count and there is one
        // headerValues entry per column, that is two rows.
        _currentTable.HeaderRows = _currentTable.Rows.Count;
    }

    /// <summary>
    /// Adds one cell per element, in order, with size 9 text in the given style and colours. A new
    /// row starts once NumberOfColumns cells are added, so elements should match the column count;
    /// separatorsPosIdx thickens left borders as it does in the header.
    /// </summary>
    public void AddRow(IEnumerable<string> elements, BaseColor textColor, int fontStyle, BaseColor bgColor,
        List<int> separatorsPosIdx)
    {
        if (_currentTable == null)
        {
            throw new Exception("Current table is null. Create table first.");
        }

        var index = 0;
        foreach (var element in elements)
        {
            var font = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 9, fontStyle,
                textColor);
            var cell = new PdfPCell(new Phrase(element, font))
            {
                BackgroundColor = bgColor,
                HorizontalAlignment = PdfPCell.ALIGN_CENTER,
                VerticalAlignment = PdfPCell.ALIGN_MIDDLE,
                BorderColor = iTextSharp.text.BaseColor.LightGray,
                BorderWidthLeft = 0.3f,
                BorderWidthRight = 0.3f,
                BorderWidthTop = 0.3f,
                BorderWidthBottom = 0.3f
            };

            if (separatorsPosIdx.Contains(index))
            {
                cell.BorderWidthLeft = 1.3f;
            }

            _currentTable.AddCell(cell);
            index++;
        }
    }

    /// <summary>
    /// Appends a one-column box, 40% of the page width, left-aligned and 50 points below the
    /// previous content, with a localized heading on green and the notes below it. It writes
    /// straight to _document, so CreateDocument must have run.
    /// </summary>
    public void AddNotes(string notes)
    {
        var table = new PdfPTable(1)
        {
            WidthPercentage = 40,
            HorizontalAlignment = 0,
            SpacingBefore = 50f,
            SpacingAfter = 0f
        };

        var cell = new PdfPCell();
        var font = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8, 1,
            iTextSharp.text.BaseColor.White);
        var paragraph = new Paragraph(LocalizationManager.GetLocalizedString("ProfileHistory_Notes"), font)
        {
            Alignment = Element.ALIGN_CENTER
        };
        cell.AddElement(paragraph);
        cell.HorizontalAlignment = PdfPCell.ALIGN_JUSTIFIED;
        cell.VerticalAlignment = PdfPCell.ALIGN_CENTER;
        cell.MinimumHeight = 15f;
        cell.Colspan = 1;
        cell.BackgroundColor = new BaseColor(0.651f, 0.91f, 0.08f);
        cell.BorderColor = iTextSharp.text.BaseColor.Gray;
        cell.PaddingBottom = 5f;
        cell.PaddingTop = -1;
        cell.PaddingLeft = 15f;
        table.AddCell(cell);
        // The heading row repeats if the notes cell continues onto a new page.
        table.HeaderRows = table.Rows.Count;

        cell = new PdfPCell();
        font = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8, 0,
            iTextSharp.text.BaseColor.DarkGray);
        paragraph = new Paragraph(notes, font)
        {
            Alignment = Element.ALIGN_LEFT
        };
        cell.AddElement(paragraph);
        cell.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
        cell.VerticalAlignment = PdfPCell.ALIGN_TOP;
        // A minimum height of 70 keeps the box visible for short or empty notes.
        cell.MinimumHeight = 70;
        cell.Colspan = 1;
        cell.BackgroundColor = iTextSharp.text.BaseColor.White;
        cell.BorderColor = iTextSharp.text.BaseColor.Gray;
        cell.PaddingLeft = 15f;
        table.AddCell(cell);

        _document.Add(table);
    }

    /// <summary>
    /// Page-event handler that draws a header on each finished page and fills in the page numbers
    /// once the total is known.
    /// </summary>
    public class PageTemplate : PdfPageEventHelper
    {
        private readonly Texture2D _headerImage;

        private readonly string _activityType;
        private readonly string _activityDate;
        private readonly string _username;

        /// <summary>
        /// One 120 × 30 template per page, in page order, left blank in OnEndPage and written in
        /// OnCloseDocument.
        /// </summary>
        private List<PdfTemplate> _pageNumsList;
        
        private int _offsetStartPage = 0;
        
        public PageTemplate(string activityType, string activityDate, string username, Texture2D headerImage,int offsetStartPage = 0)
        {
            _activityType = activityType;
            _activityDate = activityDate;
            _username = username;
            _headerImage = headerImage;
            _offsetStartPage = offsetStartPage;
        }

        /// <summary>
        /// The list is created when the document opens, so each document starts a fresh count.
        /// </summary>
        public override void OnOpenDocument(PdfWriter writer, Document document)
        {
            _pageNumsList = new List<PdfTemplate>();
        }

        /// <summary>
        /// Draws the header image in the top-right corner and three label/value lines at the top
        /// left, then reserves a blank template for the page number. On an 842 × 595 page, the
        /// image's lower-left corner is at (737, 555) and the image is scaled to fit 90 × 36.
        /// </summary>
        public override void OnEndPage(PdfWriter writer, Document document)
        {
            var content = writer.DirectContent;

            var headerImg = Image.GetInstance(_headerImage.EncodeToPNG());
            headerImg.SetAbsolutePosition(document.PageSize.Width - 105f, document.PageSize.Height - 40);
            headerImg.ScaleToFit(90f, 36);
            content.AddImage(headerImg);

            var regularFont = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8, 0,
                BaseColor.Black);
            var boldFont = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8, 1,
                BaseColor.Black);
            var phrase = new Phrase(LocalizationManager.GetLocalizedString("ProfileHistory_Activity"), boldFont);
            ColumnText.ShowTextAligned(content, Element.ALIGN_LEFT, phrase,
                15f, document.PageSize.Height - 10, 0);
            phrase = new Phrase(_activityType, regularFont);
            ColumnText.ShowTextAligned(content, Element.ALIGN_LEFT, phrase,
                GetActivityTypeOffset(), document.PageSize.Height - 10, 0);
            phrase = new Phrase(LocalizationManager.GetLocalizedString("ProfileHistory_Date2"), boldFont);
            ColumnText.ShowTextAligned(content, Element.ALIGN_LEFT, phrase,
                15f, document.PageSize.Height - 20, 0);
            phrase = new Phrase(_activityDate, regularFont);
            ColumnText.ShowTextAligned(content, Element.ALIGN_LEFT, phrase,
                GetDateOffset(), document.PageSize.Height - 20, 0);
            phrase = new Phrase(LocalizationManager.GetLocalizedString("ProfileHistory_Player"), boldFont);
            ColumnText.ShowTextAligned(content, Element.ALIGN_LEFT, phrase,
                15f, document.PageSize.Height - 30, 0);
            phrase = new Phrase(_username, regularFont);
            ColumnText.ShowTextAligned(content, Element.ALIGN_LEFT, phrase,
                GetPlayerOffset(), document.PageSize.Height - 30, 0);

            // The total page count is not known yet, so an empty template is placed now, 30 to 60
            // points below the top, and filled in at close.
            var template = content.CreateTemplate(120, 30);
            var pageNumberSatisfier = Image.GetInstance(template);
            pageNumberSatisfier.SetAbsolutePosition(0, document.PageSize.Height - 60);
            content.AddImage(pageNumberSatisfier);

            _pageNumsList.Add(template);
        }

        /// <summary>
        /// Writes the localized page label into each template at x 15–43, then the localized count
        /// string formatted with the page number and the total, both shifted by the offset. With
        /// three pages and offset 2, the first page passes 3 and 5 to the format.
        /// </summary>
        public override void OnCloseDocument(PdfWriter writer, Document document)
        {
            var font = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8, 0,
                BaseColor.DarkGray);
            var boldFont = FontFactory.GetFont(ArialUniFontName, BaseFont.IDENTITY_H, true, 8, 1,
                BaseColor.DarkGray);
            for (var i = 0; i < _pageNumsList.Count; i++)
            {
                var ct = new ColumnText(_pageNumsList[i]);
                ct.SetSimpleColumn(15, 0, 43, 30);
                var phrase = new Phrase(LocalizationManager.GetLocalizedString("ProfileHistory_Page"), boldFont);
                ct.AddElement(phrase);
                ct.Go();

                // The same ColumnText is reused: Go has consumed the label, so only the new phrase
                // is laid out in the second column.
                ct.SetSimpleColumn(43, 0, 100, 30);
                phrase = new Phrase(
                    string.Format(LocalizationManager.GetLocalizedString("ProfileHistory_Of"), i + 1 + _offsetStartPage,
                        _pageNumsList.Count + _offsetStartPage), font);
                ct.AddElement(phrase);
                ct.Go();
            }
        }

        /// <summary>
        /// X position where the activity value starts, after its localized label; unlisted
        /// languages use the English value. GetDateOffset and GetPlayerOffset do the same for the
        /// other two lines.
        /// </summary>
        private float GetActivityTypeOffset()
        {
            switch (LocalizationManager.CurrentLocalization)
            {
                case LocalizationManager.Localization.English:
                    return 57f;
                case LocalizationManager.Localization.Japanese:
                    return 80f;
                case LocalizationManager.Localization.Korean:
                    return 40f;
                case LocalizationManager.Localization.SimplifiedChinese:
                    return 40f;
                default:
                    return 57f;
            }
        }

        private float GetDateOffset()
        {
            switch (LocalizationManager.CurrentLocalization)
            {
                case LocalizationManager.Localization.English:
                    return 43f;
                case LocalizationManager.Localization.Japanese:
                    return 40f;
                case LocalizationManager.Localization.Korean:
                    return 40f;
                case LocalizationManager.Localization.SimplifiedChinese:
                    return 40f;
                default:
                    return 43f;
            }
        }

        private float GetPlayerOffset()
        {
            switch (LocalizationManager.CurrentLocalization)
            {
                case LocalizationManager.Localization.English:
                    return 53f;
                case LocalizationManager.Localization.Japanese:
                    return 66f;
                case LocalizationManager.Localization.Korean:
                    return 53f;
                case LocalizationManager.Localization.SimplifiedChinese:
                    return 40f;
                default:
                    return 53f;
            }
        }
    }

    /// <summary>
    /// Table being built between CreateTable and CloseCurrentTable, and null otherwise.
    /// </summary>
    private PdfPTable _currentTable;
    /// <summary>
    /// True until the first CreateTable call has added the header rows.
    /// </summary>
    private bool _needCreateTableHeader = true;
}
