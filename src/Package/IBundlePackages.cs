/*
 * Observable collection of bundle packages with lookup by id.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Intel.Deployment.Package
{
  #region IBundlePackages interface

  public interface IBundlePackages : ICollection<IBundlePackage>, INotifyCollectionChanged
  {
    #region Methods

    IBundlePackage Get(string id);
    #endregion
  }
  #endregion
}
