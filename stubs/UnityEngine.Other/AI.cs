// Stand-in for UnityEngine.AI. The scripts only import the namespace; nothing walks a NavMesh.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour { }
}
