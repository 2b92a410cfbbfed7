/*
 * Coroutine that downloads and parses the translation spreadsheet with XlsxParser and turns each
 * row of the TranslationTable sheet into a TagTranslation passed to Translate.AddTaggedWord. It
 * advances the loader's state through SentRequest to RequestErrored or to ExcelParsedNowPopulating
 * and ParsedAndPopulated. The nested converter returns Tag, English and Spanish cells as plain
 * strings and null for any other field type.
 */
using XlsxParser;
using XlsxParser.DataTable;

public class TranslateExcelLoad {
    class FieldTypeConverter : IFieldTypeConverter {
        public object FromString(string type, string src) {
            switch (type) {
                case "Tag": return src;
                case "English": return src;
                case "Spanish": return src;
                default:        return null;
            }
        }

        public string ToString(string type, object src) {
            return src.ToString();
        }
    }

    public System.Collections.IEnumerator OpenData(string excelFile, string pswd = "") {
        IFieldTypeConverter fieldTypeConverter = new FieldTypeConverter();

        // The password is attached to the request only when it is not empty.
        XlsxParser.XlsxParser parser = new XlsxParser.XlsxParser(new XlsxParser.XlsxRequest[] {
            (pswd == "" ?
                excelFile.SetFieldTypeConverter(fieldTypeConverter):
                excelFile.SetFieldTypeConverter(fieldTypeConverter).SetPassword(pswd))
        });

        SingletonPersistant<Translate>.Instance.LoadingTranslateDataExcel.XLSXState = XLSXLoading.State.SentRequest;
        yield return parser.coroutine;
        // On any parse error no rows are added and the state ends at RequestErrored.
        if (parser.errors.count > 0) {
            UnityEngine.Debug.LogError(parser.errors);
            SingletonPersistant<Translate>.Instance.LoadingTranslateDataExcel.XLSXState = XLSXLoading.State.RequestErrored;
            yield break;
        }

        // The sheet must be named TranslationTable.
        DataTable dataTable = parser.dataSet[Translate.NameOfTranslationTable];
        SingletonPersistant<Translate>.Instance.LoadingTranslateDataExcel.XLSXState = XLSXLoading.State.ExcelParsedNowPopulating;

        // Every cell is trimmed before the tag is checked and lowercased, so surrounding spaces
        // never reach the table; column positions come from TagExcelColumns.
        for (int i = 0; i < dataTable.rowCount; ++i) {
            SingletonPersistant<Translate>.Instance.AddTaggedWord(new TagTranslation(dataTable.GetCellValue<string>(i, (int)TagExcelColumns.Tag).Trim(),
                                                                     dataTable.GetCellValue<string>(i, (int)TagExcelColumns.English).Trim(),
                                                                     dataTable.GetCellValue<string>(i, (int)TagExcelColumns.Spanish).Trim()));
        }
        // This assignment makes the loader schedule the language-changed event and rewrite the
        // cache if anything changed.
        SingletonPersistant<Translate>.Instance.LoadingTranslateDataExcel.XLSXState = XLSXLoading.State.ParsedAndPopulated;
    }
}
