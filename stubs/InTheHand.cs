// Stand-in for the InTheHand library's owner information, which reads the handheld's owner
// settings. Here the owner is the user of this machine.
namespace InTheHand
{
    public class Owner
    {
        public string Name
        {
            get { return System.Environment.UserName; }
        }
    }
}
