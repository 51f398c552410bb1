// Stand-in for the HandyControl UI library, which the package registry here does not serve.
// Program.cs names HandyControl.Controls.MessageBox in a using alias and calls nothing on it,
// so this holds that one class with no members.
namespace HandyControl.Controls
{
    public class MessageBox
    {
    }
}
