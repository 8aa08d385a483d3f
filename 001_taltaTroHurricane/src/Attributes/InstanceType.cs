/*
 * Three instance modes. Default is the zero value, so an unset InstanceType property reads as
 * Default.
 */
namespace taltaTro.Hurricane.Attributes
{
    public enum InstanceType
    {
        Default,
        Singleton,
        MultiInstance
    }
}
