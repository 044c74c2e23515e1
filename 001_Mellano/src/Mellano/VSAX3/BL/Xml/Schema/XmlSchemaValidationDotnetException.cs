namespace Mellano.VSAX3.BL.Xml.Schema
{
    using System;
    using System.Linq;
    using System.Reflection;

    ///<summary>
    ///Сообщения System.Xml из констант его внутреннего класса System.Xml.Res.
    ///Под .NET Framework GetRes исключения хранит ключ ресурса, под Mono - сам текст сообщения.
    ///</summary>
    internal class XmlSchemaValidationDotnetException
    {
        private static readonly Type ResType = typeof(System.Xml.XmlReader).Assembly.GetType("System.Xml.Res");

        private static readonly FieldInfo[] Constants = ResType == null
            ? new FieldInfo[0]
            : ResType.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.IsLiteral && f.FieldType == typeof(String)).ToArray();

        private static readonly MethodInfo GetString = ResType == null
            ? null
            : ResType.GetMethod("GetString", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
                null, new[] { typeof(String) }, null);

        ///<summary>
        ///Ключ ресурса (например Sch_EnumerationConstraintFailed) по ключу или тексту сообщения;
        ///если ничего не подходит, имя возвращается без изменений.
        ///</summary>
        public String GetExceptionType(String name)
        {
            var field = Constants.FirstOrDefault(f => (String)f.GetRawConstantValue() == name);
            return field != null ? field.Name : name;
        }

        ///<summary>
        ///Собственный текст платформы для ключа ресурса; null, если ключ неизвестен.
        ///</summary>
        public String GetExceptionString(String resName)
        {
            var field = Constants.FirstOrDefault(f => f.Name == resName);
            if (field == null) return null;
            var value = (String)field.GetRawConstantValue();
            return GetString != null ? (String)GetString.Invoke(null, new object[] { value }) : value;
        }
    }
}
