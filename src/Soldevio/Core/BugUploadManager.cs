namespace Soldevio.Core
{
    /// <summary>
    /// Sends the client's errors to the error server.
    /// </summary>
    public class BugUploadManager : Singleton<BugUploadManager>
    {
        public void SetUpload(bool isUpload)
        {
            // TODO(issue 9)
        }
    }
}
