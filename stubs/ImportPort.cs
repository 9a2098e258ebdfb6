// Stand-in for the maker's version-2 importer: reads a 2.x package laid out as version one,
// through ImportVersionOne, passing its progress on.
using ImportFactory;
using MdImportDB;

namespace Galrarix.B.V2
{
    public class ImportPort
    {
        public event ImportProecessEventHandle ImportProcessEvent = null;

        public void ExecImport(string strCon, string strZip, int version)
        {
            ImportVersionOne port = new ImportVersionOne();
            port.ImportProcessEvent += ImportProcessEvent;
            port.ImportData(strZip, strCon, version);
        }
    }
}
