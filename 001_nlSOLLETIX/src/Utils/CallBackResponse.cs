using nl.SOLLETIX.Utils.Enums;

namespace nl.SOLLETIX.Utils.Containers
{
    /// <summary>
    /// The state of an asynchronous load and, when it has one, its result. A response made from data
    /// alone is a completed load.
    /// </summary>
    public class CallBackResponse<T>
    {
        public T Data { get; private set; }
        public LoadingState LoadingState { get; private set; }

        public CallBackResponse(T data) : this(LoadingState.Completed, data) { }

        public CallBackResponse(LoadingState loadingState) : this(loadingState, default(T)) { }

        public CallBackResponse(LoadingState loadingState, T data)
        {
            LoadingState = loadingState;
            Data = data;
        }

        /// <summary>The load ended well (Finished, ENDED or Completed).</summary>
        public bool HasSucceeded
        {
            get { return LoadingState == LoadingState.Completed || LoadingState == LoadingState.Finished || LoadingState == LoadingState.ENDED; }
        }

        /// <summary>The load ended in one of the error states.</summary>
        public bool HasFailed
        {
            get
            {
                switch (LoadingState)
                {
                    case LoadingState.ParsingError:
                    case LoadingState.RequestError:
                    case LoadingState.Error:
                    case LoadingState.FILE_DOES_NOT_EXIST:
                    case LoadingState.FILE_PARSING_ERROR:
                    case LoadingState.ErrorParsingResult:
                    case LoadingState.Failed:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool HasData { get { return Data != null; } }
    }
}
