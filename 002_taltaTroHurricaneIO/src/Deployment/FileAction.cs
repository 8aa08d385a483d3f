/*
 * Holds one relative file name together with the state found for it.
 */
namespace taltaTro.Hurricane.IO.Deployment
{

    public class FileAction
    {
        public string FileName { get; set; }
        public FileState State { get; set; }
    }

}
