namespace Mellano.VSAX3.BL.Xml.Schema
{
    using System;
    using System.Reflection;
    using System.Runtime.Serialization;
    ///<summary>
    ///General exception for an schema validation
    ///</summary>
    [Serializable]
    public class XmlSchemaValidationException : System.Xml.Schema.XmlSchemaValidationException
    {

        public String Name { get; private set; }
        public String Value { get; private set; }
        public String XPath { get; private set; }
        public String ErrorMessage = "";


        ///<summary>
        ///Generic constructor
        ///</summary>
        public XmlSchemaValidationException()
        {
        }

        ///<summary>
        ///Exception with a message
        ///</summary>
        public XmlSchemaValidationException(String message)
            : base(message)
        {
        }

        ///<summary>
        ///Exception with message and inner exception
        ///</summary>
        public XmlSchemaValidationException(String message, Exception inner)
            : base(message, inner)
        {
        }


        /// <summary>
        /// Keeps the raw message separately so Message can return it when there is no inner
        /// exception to unpack.
        /// </summary>
        public XmlSchemaValidationException(String message, Exception exception, Int32 lineNumber, Int32 linePosition, String name, String value, String xpath)
            : base(message, exception, lineNumber, linePosition)
        {
            ErrorMessage = message;
            Name = name;
            Value = value;
            XPath = xpath;
        }

        /// <summary>
        /// Initializes a new instance of the XmlSchemaException class with serialized data.
        /// </summary>
        /// <param name="info">
        /// System.Runtime.Serialization.SerializationInfo that holds the serialized object data about 
        /// the exception being thrown.
        /// </param>
        /// <param name="context">
        /// System.Runtime.Serialization.StreamingContext that contains contextual information about the source or 
        /// destination.
        /// </param>
        protected XmlSchemaValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets a message that describes the current exception.
        /// </summary>
        public override string Message
        {
            get
            {

                //При обычной валидации сообщения об ошибке хранятся в private резах  XmlSchemaValidationException
                //Чтобы получить с них доступ через Reflection нужно их скастить к System.Xml.Schema.XmlSchemaValidationException
                string name = "";
                string innerName = "";
                string[] innerArgs;
                string[] args;
                string message = "";
                string innerMessage = "";


                try
                {
                    Exception exception = InnerException;
                    if (exception == null)
                        return string.IsNullOrEmpty(ErrorMessage) ? base.Message : ErrorMessage;

                    //Получение сообщений об ошибках для резов
                    if (exception.GetType() == typeof(System.Xml.Schema.XmlSchemaValidationException))
                    {
                        // Only an inner exception of exactly the framework type is unpacked; a
                        // derived type keeps ErrorMessage or the base message.
                        PropertyInfo propertyRes = typeof(XmlSchemaValidationException).GetProperty("GetRes", BindingFlags.Instance | BindingFlags.NonPublic);
                        name = propertyRes.GetValue(exception, null) as string;
                        PropertyInfo propertyArgs = typeof(XmlSchemaValidationException).GetProperty("Args", BindingFlags.Instance | BindingFlags.NonPublic);
                        args = propertyArgs.GetValue(exception, null) as string[];

                        //собираем сообщение об ошибке
                        string msg = GetErrorMessage(name);
                        // The resource text uses positional placeholders filled from the reflected
                        // argument array, so a missing or short array makes this throw and the
                        // outer catch falls back to ErrorMessage or base.Message.
                        message = String.Format(msg, args);

                        //Доп замечание может выводить только в том случае, если тип равен целочисленному и десятичному
                        try
                        {
                            // An array with fewer than four entries throws here and the note is
                            // silently skipped.
                            if (args[3].ToLower().Contains("integer") || args[3].ToLower().Contains("decimal"))
                            {
                                message = message + " " + Properties.Resources.Sch_Integer;
                            }
                        }
                        catch { }

                        //если ошибка содержит inner Exception, то разбираем и его тоже
                        try
                        {
                            // A missing nested exception makes GetValue throw, which the empty
                            // catch turns into no extra text.
                            innerName = propertyRes.GetValue(exception.InnerException, null) as string;
                            innerArgs = propertyArgs.GetValue(exception.InnerException, null) as string[];
                            string msg2 = GetErrorMessage(innerName);
                            innerMessage = string.IsNullOrEmpty(msg2) ? exception.InnerException.Message : String.Format(msg2, innerArgs);
                        }
                        catch { }

                        // The composed text is cached in ErrorMessage, so later reads rebuild it
                        // from the inner exception again and overwrite the cache.
                        ErrorMessage = message + (string.IsNullOrEmpty(innerMessage) ? "" : " " + innerMessage);
                    }
                }
                catch (Exception)
                { }

                // An empty composed message falls back to the framework text so a caller never
                // gets an empty string when the base has one.
                return !String.IsNullOrEmpty(ErrorMessage) ? ErrorMessage : base.Message;
            }
        }


        /// <summary>
        /// Maps a framework resource key to a local key; when no local resource exists the built-in
        /// string for that key is used instead.
        /// </summary>
        private string GetErrorMessage(string resName)
        {

            XmlSchemaValidationDotnetException dotnetEx = new XmlSchemaValidationDotnetException();
            System.Resources.ResourceManager resContent = Properties.Resources.ResourceManager;
            resName = dotnetEx.GetExceptionType(resName);
            string msg = resContent.GetString(resName);


            if (String.IsNullOrEmpty(msg)) msg = dotnetEx.GetExceptionString(resName);
            return msg;
        }
    }
}
