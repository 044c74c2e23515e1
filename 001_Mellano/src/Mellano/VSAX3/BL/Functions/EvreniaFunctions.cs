/*
 * Holds a file name, a data directory, an error text and a flag, and exposes small public virtual
 * methods that clear LastErrorText before returning their result. DataDirectory is not set in the
 * constructor and stays null until assigned.
 */
namespace Mellano.VSAX3.BL.Functions
{
    public class EvreniaFunctions
    {
        internal string XmlFileName { get; set; }
        internal string DataDirectory { get; set; }
        internal string LastErrorText { get; set; }
        internal bool DirsCheck { get; set; }

        public EvreniaFunctions()
        {
            XmlFileName = string.Empty;
            LastErrorText = string.Empty;
            DirsCheck = false;
        }

        public virtual string getFileName()
        {
            LastErrorText = string.Empty;
            return XmlFileName;
        }
  
        /// <summary>
        /// Both branch values are already evaluated when the call is made; the method only picks
        /// one of them.
        /// </summary>
        public virtual bool iif(bool condition, bool truePath, bool falsePath)
        {
            LastErrorText = string.Empty;

            return condition ? truePath : falsePath;
        }
    }
}
