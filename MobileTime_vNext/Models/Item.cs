/*
 * Holds an item's id, text and description; each property has only a setter, so other code can
 * assign them but not read them.
 */
namespace MobileTime_vNext.Models

{
    public class Item
    {
        private string _Id;
        public string Id
        {
            set { _Id = value; }
        }

        private string _Text;
        public string Text
        {
            set { _Text = value; }
        }

        private string _Description;
        public string Description
        {
            set { _Description = value; }
        }
    }
}
