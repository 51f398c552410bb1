/*
 * Starts the given target through Process.Start and reports with a bool whether starting it threw.
 */
using System;
using System.Diagnostics;

namespace DJDesk.Help
{
    public class LinkHandler
    {
        public bool Link(string url)
        {
            try
            {
                // The returned handle is disposed at once; a null result still counts as success.
                Process.Start(url)?.Dispose();
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
