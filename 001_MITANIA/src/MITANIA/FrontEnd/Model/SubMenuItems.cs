/*
 * Holds one submenu entry's display name and tag.
 */
namespace MITANIA.FrontEnd.Model
{
    public class SubMenuItems
    {
        public string MenuName { get; set; }
        public string MenuTag { get; set; }

    }
}
