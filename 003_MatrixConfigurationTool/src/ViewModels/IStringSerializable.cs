/*
 * Lets an implementing type render itself as a string through Serialize.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    internal interface IStringSerializable
    {
        string Serialize();
    }
}
