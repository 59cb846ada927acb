/*
 * Generic factory contract that produces one T per Create call.
 */
namespace Intel.Deployment.Framework
{
  public interface IFactory<T>
  {
    T Create();
  }
}
