namespace VSAX3 {
    /// <summary>
    /// Одна ошибка проверки: путь к узлу, код ошибки и её текст.
    /// </summary>
    public struct ErrorsStruct {
        public string XPath;
        public string ErrorCode;
        public string ErrorText;
    }
}
