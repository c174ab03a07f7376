/*
 * Names the four screens: description, test, manipulation and inventory.
 */
namespace Assets.Scripts.Enums
{
    public enum Screens
    {
        Description,
        Test,
        Manipulation,
        Inventory
    }
}
