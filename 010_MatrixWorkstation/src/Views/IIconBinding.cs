/*
 * An icon binding that is attached with Bind and detached with Unbind.
 */
namespace Matrix.Workstation.Views
{
    internal interface IIconBinding
    {
        void Bind();
        void Unbind();
    }
}
