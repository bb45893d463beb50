/*
 * Holds one server reply with its service, request and raw text, parsing status, message and
 * numeric code, and counts it a success only when status is "success" in any case, code is 0 and
 * data was flagged present.
 */
using Newtonsoft.Json;

public class WebServiceResponse
{
    private const string SuccessMessage = "success";

    private readonly bool _dataIsNotNull;

    public ServerService Service { get; }
    public ServerRequest Request { get; }
    public string RawResponse { get; }

    public string Status { get; }
    public string Message { get; }
    public int Code { get; }
    /// <summary>
    /// Reparses RawResponse on every read, returning its "data" member.
    /// </summary>
    public JSONObject Data => _dataIsNotNull ? new JSONObject(RawResponse)["data"] : null;

    public bool Success { get; }

    public WebServiceResponse(ServerService service, ServerRequest request, string rawResponse, string status, string message, string code, bool dataIsNotNull)
    {
        Service = service;
        Request = request;
        RawResponse = rawResponse;

        Status = status;
        Message = message;
        // Null or empty code becomes -1, which never passes the success check.
        Code = string.IsNullOrEmpty(code) ? -1 : Utilities.StringParsing.ParseInt(code);
        _dataIsNotNull = dataIsNotNull;
        Success = Status != null && dataIsNotNull && Code == 0 && Status.Equals(SuccessMessage, System.StringComparison.InvariantCultureIgnoreCase);
    }

    public override string ToString()
    {
        return "WebServiceResponse. Status: " + Status + ". Message: " + Message + ".\nRaw:\n" + (RawResponse ?? "null");
    }
}
