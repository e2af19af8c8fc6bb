// Stand-in for UnityEngine.Networking. The scripts only import the namespace; their requests go through WWW.
namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
