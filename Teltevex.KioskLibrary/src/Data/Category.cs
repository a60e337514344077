/*
 * Keeps a category's name and image name, which only the constructor sets, and a count that starts
 * at one and that callers may overwrite with any value, as the setter does no checking.
 */
namespace Teltevex.KioskLibrary.Data
{
    public class Category
    {
        private string MyName = null;
        private string MyImageName = null;
        private int MyCount = 0;

        public Category(string NewName, string NewImageName)
        {
            MyName = NewName;
            MyImageName = NewImageName;
            MyCount = 1;
        }

        public string Name
        {
            get { return MyName; }
        }

        public string ImageName
        {
            get { return MyImageName; }
        }

        public int Count
        {
            get { return MyCount; }
            set { MyCount = value; }
        }
    }
}
