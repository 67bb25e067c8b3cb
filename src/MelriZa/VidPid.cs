namespace MelriZa
{
    /// <summary>
    /// A USB vendor and product id pair, kept as the hex strings read from CFU.resources.
    /// </summary>
    public class VidPid
    {
        private string sVID;
        private string sPID;

        public VidPid(string vid, string pid)
        {
            this.sVID = vid;
            this.sPID = pid;
        }

        public string GetVID() { return this.sVID; }

        public string GetPID() { return this.sPID; }
    }
}
