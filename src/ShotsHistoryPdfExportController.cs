/*
 * Creates a shots-history PDF at a generated path by running the shared generator as a coroutine
 * on a new helper object, using an iTextSharp-backed service made once per controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShotsHistoryPdfExportController : ExportController
{
    private readonly IShotHistoryExport _service;

    public ShotsHistoryPdfExportController()
    {
        _service = new iTextSharpPdfService();
    }

    public IEnumerator ExportShotsHistory(string activityType, string date, string username, string notes, List<SessionDataSort> sessionDataSort)
    {
        string fullPath = GenerateDocumentPath("ShotsHistory", "pdf");
        var helper = new GameObject().AddComponent<CoroutinesTool>();
        yield return helper.StartCoroutine(ShotsHistoryPdfExportGenerator.GenerateShotsHistoryPdf(_service, fullPath, activityType, date, username, notes, sessionDataSort));
        // Runs only after the generator coroutine has finished, because the yield above waits on
        // it.
        FinalizeExport(fullPath);
    }
}
