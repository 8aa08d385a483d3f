/*
 * Tails a log file using TailParser, adding no behavior of its own.
 */
namespace taltaTro.Hurricane.IO.Parser
{

    public class LogFileParser : TailParser
    {

        public LogFileParser(string fileName) : base(fileName)
        {

        }

    }

}
