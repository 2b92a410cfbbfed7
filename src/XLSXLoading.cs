/// <summary>
/// Names the stages of a spreadsheet load and checks spreadsheet addresses. State runs from no file
/// through request sent to either an error or parsed and populated. StateText builds a log line for
/// each stage around a label such as "Translation Data". IsValidURIExcelFile accepts only a
/// well-formed absolute URI whose lowercased text ends in "xlsx", so an address ending in ".XLSX"
/// passes. On failure it logs an error that names the purpose and the address, and it returns
/// false.
/// </summary>
public static class XLSXLoading {
    public enum State {
        NoFileSpecified,
        HaventSentRequest,
        SentRequest,
        RequestErrored,
        ExcelParsedNowPopulating,
        ParsedAndPopulated
    }
    public static string StateText(State dataLoadingState, string typeOfDataLoading) {
        switch (dataLoadingState) {
            case State.NoFileSpecified: return string.Format("No excel specified for loading {0}", typeOfDataLoading);
            case State.HaventSentRequest: return string.Format("Haven't sent request for the {0} excel.", typeOfDataLoading);
            case State.SentRequest: return string.Format("Retrieving {0}...", typeOfDataLoading);
            case State.RequestErrored: return string.Format("Error While Parsing Excel {0}.", typeOfDataLoading);
            case State.ExcelParsedNowPopulating: return string.Format("Parsing {0}...", typeOfDataLoading);
            case State.ParsedAndPopulated: return string.Format("{0} Loaded", typeOfDataLoading);
            default: return "Invalid Mystery DataLoadingState Reached";
        }
    }
    ///<summary> This will return true if we're pretty sure this is a valid excel file uri that's publically floating on some server.</summary>
    public static bool IsValidURIExcelFile(string excelURI, string excelFilePurpose) {
        bool isValidExcelURI = System.Uri.IsWellFormedUriString(excelURI, System.UriKind.Absolute);

        if (isValidExcelURI) {
            isValidExcelURI = excelURI.ToLowerInvariant().EndsWith("xlsx");
            if (!isValidExcelURI) {
                UnityEngine.Debug.LogError(string.Format("The remote {0} <{1}> is not a xlsx file.", excelFilePurpose, excelURI));
            }
        } else {
            UnityEngine.Debug.LogError(string.Format("The remote {0} <{1}> is not a valid URI!", excelFilePurpose, excelURI));
        }
        return isValidExcelURI;
    }
}
