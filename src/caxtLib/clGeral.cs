/*
 * Loads every line of the file at Source into readerArr, so Source must be set first.
 */
namespace caxtLib
{
    public class clGeral
    {
        public string Source;
        public string[] readerArr;

        public void fOpenText()
        {
            readerArr = System.IO.File.ReadAllLines( Source );
        }
    }
}
