/*
 * Turns a Status into message text. Only Status.Timeout has a message, and every other value
 * yields an empty string.
 */
namespace EleCasRegCom
{
    public class StatusChecker
    {
        public StatusChecker()
        {
        }

        public static string EroorMessageForStatus(Status stat)
        {
            string retVal = "";
             switch (stat)
             {
                 case Status.Timeout:
                     retVal = "Timeout";
                     break;

             }
             return retVal;
        }
    }
}
