using Common.Helper;

namespace Common.FunctionsHelper
{
    /// <summary>
    /// Server functions the program can run.
    /// </summary>
    public enum Functions
    {
        SF_ScheduledExecutionManager
    }

    /// <summary>
    /// How a server function is brought up.
    /// </summary>
    public enum MsgType
    {
        install
    }

    /// <summary>
    /// A message handed to a server function.
    /// </summary>
    public class MsgModels
    {
    }

    /// <summary>
    /// Base of every server function: Start brings it up through OnStartup, Stop ends it.
    /// </summary>
    public abstract class ServerFunction
    {
        private readonly Functions _function;

        protected ServerFunction(Functions function, MsgType msgType)
        {
            _function = function;
        }

        public void Start()
        {
            Logger.Info($"{_function} started");
            OnStartup();
        }

        protected abstract void OnStartup();

        protected abstract void IncomingMsg(MsgModels msg);

        public abstract void Stop();

        protected abstract void dispose();
    }
}
