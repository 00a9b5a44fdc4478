/*
 * Lists the commands a test request can name, and answers a request by echoing the name of its
 * command back as the response message.
 */
namespace TaskQueue.Network.Tcp.Request.Specialized {
    public enum RequestCommand
    {
        Command1,
        Command2,
        Unkown
    }

    public class RequestTestHandler : IRequest<RequestTest, ResponseTest>
    {
        #region IRequest<RequestTest,ResponseTest> メンバ

        public ResponseTest Process(RequestTest message)
        {
            ResponseTest result = new ResponseTest();

            // All three branches do the same thing, so the response Message is the command's name:
            // Command2 gives "Command2", and a request whose command stays at the default gives
            // "Unkown".
            switch (message.Command)
            {
                case RequestCommand.Command1:
                    result.Message = message.CommandStr;
                    break;
                case RequestCommand.Command2:
                    result.Message = message.CommandStr;
                    break;
                default:
                    result.Message = message.CommandStr;
                    break;
            }

            return result;
        }

        #endregion
    }
}
