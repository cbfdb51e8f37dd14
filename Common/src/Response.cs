/*
 * Carries three strings, code, result and msg, each through a lowercase public property backed by
 * a capitalized private field, with no validation. It has the same shape as MailResponse, plus
 * msg, and is public.
 */
namespace Common
{
    public class Response
    {
        private string Code;
        private string Result;
        private string Msg;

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

        public string msg
        {
            get
            {
                return Msg;
            }
            set
            {
                Msg = value;
            }
        }
    }
}
