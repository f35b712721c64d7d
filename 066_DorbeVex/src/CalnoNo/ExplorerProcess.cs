/*
 * Opens a URL or path through the shell on a separate thread, so Start returns without waiting for
 * Process.Start to finish.
 */
using System.Threading;
using System.Diagnostics;

namespace CalnoNo
{
    public class ExplorerProcess
    {
        private string _url = "";
        public ExplorerProcess(string url)
        {
            _url = url;
        }


        public void Start()
        {
            ThreadStart startThread = new ThreadStart(StartExplorer);
            Thread th = new Thread(startThread);
            th.Start();
        }

        private void StartExplorer()
        {
            System.Diagnostics.Process.Start(_url);
        }

    }

}
