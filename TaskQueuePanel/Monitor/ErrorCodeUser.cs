/*
 * Turns a numeric error code into a user-facing label. Zero gives "OK"; otherwise the code's range
 * picks a subsystem tag, and the offset inside that range is appended.
 */
namespace TaskQueue.Monitor
{
    class ErrorCodeUser
    {
        public static string GetErrorStringForUser(int ErrorCode)
        {
            if (ErrorCode == 0) return "OK";
            else
            {
                string Error = "ERR_S_TQ_";
                // Codes matching no range keep their full number with no tag. This includes
                // negatives, 5000–9999 and 30000 or more; for example, 7000 gives ERR_S_TQ_7000.
                int errorNumber = ErrorCode;
                if (ErrorCode >= 10000 && ErrorCode < 20000)
                {
                    Error += "CORE_";
                    // Example: 10042 becomes ERR_S_TQ_CORE_42.
                    errorNumber = ErrorCode - 10000;
                }
                else if (ErrorCode >= 20000 && ErrorCode < 30000)
                {
                    Error += "DDB_";
                    errorNumber = ErrorCode - 20000;
                }
                else if (ErrorCode >= 0 && ErrorCode < 1000)
                {
                    Error += "VOL_";
                    errorNumber = ErrorCode;
                }
                else if (ErrorCode >= 1000 && ErrorCode < 2000)
                {
                    Error += "STI_";
                    // Example: 1005 becomes ERR_S_TQ_STI_5.
                    errorNumber = ErrorCode - 1000;
                }
                else if (ErrorCode >= 2000 && ErrorCode < 3000)
                {
                    Error += "SEG_";
                    errorNumber = ErrorCode - 2000;
                }
                else if (ErrorCode >= 3000 && ErrorCode < 4000)
                {
                    Error += "REG_";
                    errorNumber = ErrorCode - 3000;
                }
                else if (ErrorCode >= 4000 && ErrorCode < 5000)
                {
                    Error += "PUB_";
                    errorNumber = ErrorCode - 4000;
                }
                return Error + errorNumber.ToString();
            }
        }
    }
}
