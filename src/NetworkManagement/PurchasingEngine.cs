/*
 * Abstract plain-class base with no members, not a Unity component.
 */
namespace NetworkManagement
{
    public abstract class PurchasingEngine
    {
        protected PurchasingEngine()
        {
        }
    }
}
