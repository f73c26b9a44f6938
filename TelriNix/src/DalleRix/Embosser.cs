/*
 * The embosser the editor works for: its model name decides the resolutions, file types and job
 * formats the editor offers. InstalledUnit stands for the installed unit the editor is handed.
 */
namespace DalleRix
{
    public class Embosser
    {
        /// <summary>
        /// Model name, such as "Phoenix (gold)" or "ETC Juliet 120".
        /// </summary>
        public string Name
        {
            get;
            set;
        }
    }

    public class InstalledUnit
    {
    }
}
