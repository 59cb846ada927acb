namespace Intel.Deployment.Unity
{
  /// <summary>
  /// Untyped store of the instances registered under a name for one type.
  /// </summary>
  public interface INamedInstances
  {
    object this[string name] { get; set; }
  }
}
