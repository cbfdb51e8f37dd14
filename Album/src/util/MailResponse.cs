/*
 * Holds a code and a result string, each read and written through a lowercase property with no
 * checks.
 */
namespace Album.util
{
    class MailResponse
    {
        private string Code;
        private string Result;

        public string code
        {
            get
            {
                return Code;
            }
            set
            {
                Code = value;
            }
        }

        public string result
        {
            get
            {
                return Result;
            }
            set
            {
                Result = value;
            }
        }
    }
}
