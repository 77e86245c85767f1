/*
 * Wraps a params argument array read by position; GetArg throws for an index outside the array.
 */
namespace Alrenix.Module.Challenge
{
  public class ChallengeEventArgs : System.EventArgs
  {
    private object[] args;
    
    public ChallengeEventArgs(params object[] args)
    {
      this.args = args;
    }
    
    public object[] GetArgs()
    {
      return args;
    }
    
    public object GetArg(int index)
    {
      return args[index];
    }
  }
}
