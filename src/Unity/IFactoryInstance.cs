/*
 * Factory contract that returns an untyped object per call.
 */
namespace Intel.Deployment.Unity
{
  public interface IFactoryInstance
  {
    object Create();
  }
}
