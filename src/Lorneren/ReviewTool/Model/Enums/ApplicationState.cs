/*
 * Top-level application states; None is the default value of an unset field.
 */
namespace Lorneren.ReviewTool.Model.Enums
{
    public enum ApplicationState
    {
        None,
        Login,
        SessionList,
        Review,
        Configurator
    }
}
