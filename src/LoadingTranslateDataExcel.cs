/// <summary>
/// Loader component for the translation spreadsheet. Its state setter logs each state when the
/// ExcelLoadingStates debug flag is on. On reaching ParsedAndPopulated, it schedules Translate's
/// language-changed event for the next frame and, if the load added or changed tags, rewrites the
/// cache asset. StartExcelDownloadAndParsing does nothing when the file location is empty.
/// Otherwise it runs TranslateExcelLoad.OpenData on the GameManager, passing the password only when
/// one is set. OpenData then drives this setter through each state.
/// </summary>
public class LoadingTranslateDataExcel : ExcelLoadingBase {
    public override XLSXLoading.State XLSXState {
        get { return _xLSXState; }
        set {
            _xLSXState = value;
            if (SingletonPersistant<Translate>.Instance.debugTranslate.ExcelLoadingStates) {
                UnityEngine.Debug.Log(XLSXLoading.StateText(XLSXState, "Translation Data"));
            }
            if (_xLSXState == XLSXLoading.State.ParsedAndPopulated) {
                StartCoroutine(SingletonPersistant<Translate>.Instance.InvokeOnLanguageChangeNextFrame());

                if (SingletonPersistant<Translate>.Instance.SaveNewTranslations) {
                    SingletonPersistant<Translate>.Instance.RecacheNewTranslations();
                }

            }
        }
    }
    TranslateExcelLoad translateExcelLoad = new TranslateExcelLoad();
    LoadAndParseExcelLevelData excelLevelLoader = new LoadAndParseExcelLevelData();

    protected override void StartExcelDownloadAndParsing() {
        if (XLSXFileLocation != "") {
            if (_xLSXPassword != "") {
                SingletonPersistant<GameManager>.Instance.StartClassCoroutine(translateExcelLoad.OpenData(XLSXFileLocation, _xLSXPassword));//Password protected
            } else {
                SingletonPersistant<GameManager>.Instance.StartClassCoroutine(translateExcelLoad.OpenData(XLSXFileLocation));//Not password protected
            }
        }
    }
}
