// Stand-in for the Ogury (Presage) Unity plugin's EULA notice: only the handler interface.
public static class PresageEula
{
    public interface IEulaHandler
    {
        void OnEulaFound();
        void OnEulaNotFound();
        void OnEulaClosed();
    }
}
