using System;
using System.Runtime.Serialization;

namespace Mellano.VSAX3.BF.Xml.Schema.Schematron.Extensions
{
    /// <summary>
    /// Исключение, которое генерируется при неверно указанном фрагменте документа
    /// </summary>
    [Serializable]
    public class FragmentaryException : Exception
    {
        /// <summary>
        /// Имя файла, приведшего к возникновению исключения
        /// </summary>
        private string _fragmentary;
        /// <summary>
        /// Fragmentary is carried through serialization under the key "FragmentaryException" and
        /// must match the name used in GetObjectData.
        /// </summary>
        public string Fragmentary
        {
            get
            {
                return _fragmentary;
            }
            set
            {
                _fragmentary = value;
            }
        }

        public FragmentaryException()
        { }

        public FragmentaryException(string message) : base(message)
        { }

        public FragmentaryException(string message, Exception inner) : base(message, inner)
        { }

        protected FragmentaryException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // info is checked for null before reading the stored name.
            if (info != null)
                _fragmentary = info.GetString("FragmentaryException");
        }

        //Метод записывает сведения, необходимые для сериализации всего объекта, в параметр info объекта SerializationInfo
        //context – Контекст и поток сериализации
        //null– параметры info и context равны
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("FragmentaryException", Fragmentary);
        }
    }
}
