/*
 * Writes tracking records in the three registry layouts, IIF, SDF and SecureDeployment, and checks
 * that Tracking reads them back. It covers products with their drivers, UWP applications and
 * launch applications linked both ways, the version flags that choose layouts, the records that
 * are skipped, value equality, log output, key paths and full key names. TrackingRecords is built
 * once for the class and shared by every test. All key names and codes are fresh GUIDs, so the
 * tests pick out their own records by code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intel.Deployment.Framework;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Xunit;

namespace Intel.Deployment.Tests
{
  /// <summary>
  /// Writes one record set in each layout under fresh names, and deletes them afterwards.
  /// </summary>
  public class TrackingRecords : RegistryScratch
  {
    /// <summary>
    /// NoProductCode and BadPackageCode serve only as products key names, which the readers take as
    /// upgrade codes; the other codes are ProductCode values.
    /// </summary>
    public readonly Guid IifProduct = Guid.NewGuid(), IifComponent = Guid.NewGuid();
    public readonly Guid V10Product = Guid.NewGuid(), V11Product = Guid.NewGuid();
    public readonly Guid NoProductCode = Guid.NewGuid(), BadPackageCode = Guid.NewGuid();
    public readonly Guid UndefinedVersion = Guid.NewGuid();

    public TrackingRecords()
    {
      // IIF layout: InstallerVersion is read as CustomSetupVersion, and a LaunchApplication value
      // sits on the product key itself. Drivers sit under the product code's Drivers subkey, as
      // values named by component GUID that hold the driver store path.
      var iif = Product(@"Software\Intel\IIF\Products", IifProduct, "InstallerVersion", "4.0");
      Write(iif, "LaunchApplication", @"C:\App\app.exe");
      Write(iif + @"\" + IifProduct.ToString("B") + @"\Drivers", IifComponent.ToString("B"), @"C:\DriverStore\iif.inf");

      // SDF layout: SetupVersion becomes SetupFrameworkVersion, and the driver lives in a separate
      // key that links back through a Products multi-string of braced product codes.
      Product(@"Software\Intel\SDF\Products", V10Product, "SetupVersion", "1.0");
      Write(@"Software\Intel\SDF\Drivers\" + Hashed("net"), "DriverStoreLocation", @"C:\DriverStore\v10.inf",
        "PublishedLocation", @"C:\Windows\INF\oem1.inf", "Products", new[] { V10Product.ToString("B") });

      // SecureDeployment layout: a TrackingVersion value, launch applications in their own subkey,
      // and driver and UWP keys whose Products lists hold unbraced codes. The junk entry is
      // expected to be dropped from the driver's ProductCodes.
      var v11 = Product(@"Software\Intel\SecureDeployment\Products", V11Product, "TrackingVersion", "8");
      Write(v11 + @"\LaunchApplications", "Viewer", @"C:\App\viewer.exe");
      Write(@"Software\Intel\SecureDeployment\Drivers\" + Hashed("drv"), "TrackingVersion", "16", "DriverStoreLocation", @"C:\DriverStore\v11.inf",
        "CustomSetupBehavior", "Reboot", "Products", new[] { "junk", V11Product.ToString() });
      Write(@"Software\Intel\SecureDeployment\UWPApplications\" + Hashed("app"), "Name", "App", "Version", "1.1.0.0",
        "InstallLocation", @"C:\Apps\App", "Products", new[] { V11Product.ToString() });

      // Records that the readers skip.
      Write(@"Software\Intel\IIF\Products\" + NoProductCode.ToString("B"), "PackageCode", Guid.NewGuid().ToString("B"));
      // A PackageCode of none does not parse as a GUID, so the whole product is expected to be
      // skipped.
      Write(@"Software\Intel\SecureDeployment\Products\" + BadPackageCode.ToString("B"), "ProductCode", BadPackageCode.ToString("B"), "PackageCode", "none");
      Write(@"Software\Intel\SecureDeployment\Drivers\nohash-" + Guid.NewGuid().ToString("N"), "Products", new[] { V11Product.ToString() });
      // This product is still read: its TrackingVersion is not a defined member and is expected to
      // fall back to v1.1.
      Product(@"Software\Intel\SecureDeployment\Products", UndefinedVersion, "TrackingVersion", "3");
    }

    /// <summary>
    /// Gives a name_hash key name with a fresh hex suffix, the form a driver or UWP key needs in
    /// order to be read.
    /// </summary>
    static string Hashed(string name)
    {
      return name + "_" + Guid.NewGuid().ToString("N");
    }

    /// <summary>
    /// Writes the fields all layouts share under a key named by a new GUID, which the readers take
    /// as the upgrade code, then appends the layout's own values. It returns the key path so
    /// callers can add subkeys.
    /// </summary>
    string Product(string productsKey, Guid productCode, params object[] values)
    {
      var key = productsKey + @"\" + Guid.NewGuid().ToString("B");
      Write(key, new object[] { "ProductCode", productCode.ToString("B"), "PackageCode", Guid.NewGuid().ToString("B"),
        "ProductName", "Product " + productCode, "ProductVersion", "1.2.3", "InstallFolder", @"C:\Program Files\Product" }.Concat(values).ToArray());
      return key;
    }

  }

  public class TrackingTests : IClassFixture<TrackingRecords>
  {
    readonly TrackingRecords records;

    public TrackingTests(TrackingRecords records)
    {
      this.records = records;
    }

    [Fact]
    public void ReadsEachLayoutWithProductsLinkedBothWays()
    {
      // With no arguments every layout is read; each Assert.Single below also checks that no
      // record appears twice.
      var products = Tracking.GetProductTrackingEntries();

      // Mono reads the same keys in both views: the entries' equality returns each record once.
      var iif = Assert.Single(products, p => p.ProductCode == records.IifProduct);
      Assert.Equal(TrackingVersion.IIF_v4_0, iif.TrackingVersion);
      Assert.Equal("4.0", iif.CustomSetupVersion);
      Assert.Equal(@"C:\Program Files\Product", iif.InstallFolder);
      Assert.Equal(@"C:\App\app.exe", iif.LaunchApplications["LaunchApplication"]);
      var iifDriver = Assert.Single(iif.TrackedDrivers);
      Assert.Equal(records.IifComponent, iifDriver.ComponentGuid);
      Assert.Equal(@"C:\DriverStore\iif.inf", iifDriver.DriverStoreLocation);
      // The IIF driver's key, with a leading backslash, points into the products tree, because its
      // values live under the product.
      Assert.StartsWith(@"\software\intel\iif\products\", iifDriver.TrackingKey.Key, StringComparison.OrdinalIgnoreCase);
      // Assert.Same requires the back-link to be the very product object returned, not an equal
      // copy.
      Assert.Same(iif, Assert.Single(iifDriver.TrackedProducts));

      var v10 = Assert.Single(products, p => p.ProductCode == records.V10Product);
      Assert.Equal(TrackingVersion.SecureDeployment_v1_0, v10.TrackingVersion);
      Assert.Equal("1.0", v10.SetupFrameworkVersion);
      var v10Driver = Assert.Single(v10.TrackedDrivers);
      Assert.Equal(@"C:\Windows\INF\oem1.inf", v10Driver.PublishedLocation);
      Assert.Same(v10, Assert.Single(v10Driver.TrackedProducts));

      var v11 = Assert.Single(products, p => p.ProductCode == records.V11Product);
      Assert.Equal(TrackingVersion.SecureDeployment_v1_1, v11.TrackingVersion);
      Assert.Equal(@"C:\App\viewer.exe", v11.LaunchApplications["Viewer"]);
      var v11Driver = Assert.Single(v11.TrackedDrivers);
      // Only the code that parses survives from the Products list.
      Assert.Equal(new[] { records.V11Product }, v11Driver.ProductCodes);
      Assert.Equal("Reboot", v11Driver.CustomSetupBehavior);
      Assert.Same(v11, Assert.Single(v11Driver.TrackedProducts));
      var app = Assert.Single(v11.TrackedUwpApplications);
      Assert.Equal(@"C:\Apps\App", app.InstallLocation);
      Assert.Same(v11, Assert.Single(app.TrackedProducts));

      // Drivers and UWP applications read on their own are matched by value equality against the
      // ones linked from the product.
      Assert.Single(Tracking.GetDriverTrackingEntries(), d => d == v11Driver);
      Assert.Single(Tracking.GetUwpApplicationTrackingEntries(), a => a == app);
    }

    [Theory]
    [InlineData(TrackingVersion.IIF_v4_0, "iif")]
    [InlineData(TrackingVersion.SecureDeployment_v1_0, "v10")]
    [InlineData(TrackingVersion.SecureDeployment_v1_1, "v11")]
    [InlineData(TrackingVersion.IIF_v4_0 | TrackingVersion.SecureDeployment_v1_1, "iif v11")]
    [InlineData(TrackingVersion.Unknown | TrackingVersion.IIF_v4_0, "iif v10 v11")]
    public void VersionFlagsChooseTheLayouts(TrackingVersion trackingVersion, string expected)
    {
      // Maps the fixture's codes to short names so each row's expected text lists the layouts
      // read; other products in the registry are filtered out.
      var names = new Dictionary<Guid, string> { { records.IifProduct, "iif" }, { records.V10Product, "v10" }, { records.V11Product, "v11" } };

      // Only the 64-bit view is read, so each record appears once; the last row expects a mask
      // that includes Unknown to read all three layouts.
      var read = Tracking.GetProductTrackingEntries(trackingVersion, RegistryView.Registry64)
        .Where(p => names.ContainsKey(p.ProductCode)).Select(p => names[p.ProductCode]).OrderBy(name => name);

      Assert.Equal(expected, string.Join(" ", read));
    }

    [Fact]
    public void SkipsInvalidRecordsAndFallsBackToV11()
    {
      var products = Tracking.GetProductTrackingEntries();

      // These two records are matched by UpgradeCode, because their codes exist only as key names.
      Assert.DoesNotContain(products, p => p.UpgradeCode == records.NoProductCode || p.UpgradeCode == records.BadPackageCode);
      // The v1.1 driver key without a name_hash name names the same product, and is left out.
      var v11Driver = Assert.Single(Assert.Single(products, p => p.ProductCode == records.V11Product).TrackedDrivers);
      // A defined TrackingVersion is taken; one that is not a member falls back to v1.1.
      Assert.Equal(TrackingVersion.SecureDeployment_v1_0_D, v11Driver.TrackingVersion);
      Assert.Equal(TrackingVersion.SecureDeployment_v1_1, Assert.Single(products, p => p.ProductCode == records.UndefinedVersion).TrackingVersion);
    }

    [Fact]
    public void EntriesAreEqualWhateverKeyLinksOrPathCase()
    {
      Func<string, string, ProductTrackingEntry> product = (folder, name) => new ProductTrackingEntry()
      {
        TrackingVersion = TrackingVersion.SecureDeployment_v1_1, ProductCode = records.V11Product, ProductName = name, InstallFolder = folder,
      };
      var first = product(@"C:\Product", "Product");
      var second = product(@"c:\product", "Product");
      // second differs in path case, TrackingKey, launch applications and drivers, none of which
      // count, so it equals first and shares its hash; a ProductName that differs only in case
      // does not.
      second.TrackingKey = new TrackingEntryKey() { View = RegistryView.Registry64 };
      second.LaunchApplications.Add("App", "app.exe");
      second.TrackedDrivers.Add(new DriverTrackingEntry());

      Assert.True(first == second);
      Assert.Equal(first.GetHashCode(), second.GetHashCode());
      Assert.NotEqual(first, product(@"C:\Product", "product"));
      Assert.NotEqual(first, new ProductTrackingEntry());

      Guid a = Guid.NewGuid(), b = Guid.NewGuid();
      // Driver equality ignores the order of ProductCodes, the case of the path and
      // ProductCodeStrings, but a missing product code makes two drivers unequal.
      var driver = new DriverTrackingEntry() { ProductCodes = { a, b }, DriverStoreLocation = @"C:\D.inf", ProductCodeStrings = { "a" } };
      var reordered = new DriverTrackingEntry() { ProductCodes = { b, a }, DriverStoreLocation = @"c:\d.inf" };
      Assert.True(driver.Equals(reordered));
      Assert.Equal(driver.GetHashCode(), reordered.GetHashCode());
      Assert.False(driver.Equals(new DriverTrackingEntry() { ProductCodes = { a }, DriverStoreLocation = @"C:\D.inf" }));
    }

    [Fact]
    public void OutputsProductBlocksWithDriversNestedThenAllDrivers()
    {
      // Read before the log is redirected; its hash still matches the blocks logged later, because
      // GetHashCode depends only on field values and not on which read produced the object.
      var product = Assert.Single(Tracking.GetProductTrackingEntries(TrackingVersion.IIF_v4_0), p => p.ProductCode == records.IifProduct);
      var lines = new List<string>();
      Log.Initialize(message => lines.Add(message), false);

      Tracking.OutputAllEntriesToLog(TrackingVersion.IIF_v4_0);

      // With no views passed, the header reports <empty>.
      Assert.Equal(new[] { "Outputting all tracking entries", "  Tracking version: IIF_v4_0", "  Registry views: <empty>" }, lines.Take(3));
      int productBegin = lines.IndexOf(string.Format("-- ProductTrackingEntry_{0:X} - BEGIN --", product.GetHashCode()));
      int productEnd = lines.IndexOf(string.Format("-- ProductTrackingEntry_{0:X} - END --", product.GetHashCode()));
      string driverBegin = string.Format("-- DriverTrackingEntry_{0:X} - BEGIN --", product.TrackedDrivers[0].GetHashCode());
      int allDrivers = lines.FindIndex(line => line.StartsWith("All Driver Tracking Entries: "));

      Assert.Contains("ProductName:           Product " + records.IifProduct, lines.Skip(productBegin));
      // The driver's block must start inside the product block, the product block must end before
      // the all-drivers list, and the same driver block must appear again in that list.
      Assert.InRange(lines.IndexOf(driverBegin, productBegin), productBegin, productEnd);
      Assert.InRange(productEnd, productBegin, allDrivers);
      Assert.InRange(lines.IndexOf(driverBegin, allDrivers), allDrivers, lines.Count);
    }

    [Fact]
    public void BuildsKeyPathsAndRejectsBadArguments()
    {
      var upgradeCode = Guid.NewGuid();
      string products = @"Software\Intel\SecureDeployment\Products\" + upgradeCode.ToString("B").ToUpperInvariant();

      // A GUID string in either form, or the Guid itself, gives the braced uppercase code under
      // the SecureDeployment products key.
      Assert.Equal(products, Tracking.GetProductsKeyPath(upgradeCode.ToString()));
      Assert.Equal(products, Tracking.GetProductsKeyPath(upgradeCode));
      Assert.Equal(products + @"\LaunchApplications", Tracking.GetLaunchApplicationsKeyPath(upgradeCode.ToString("N")));
      Assert.Equal(products + @"\LaunchApplications", Tracking.GetLaunchApplicationsKeyPath(upgradeCode));
      Assert.Equal(@"Software\Intel\SecureDeployment\Drivers\net_1", Tracking.GetDriversKeyPath("net_1"));

      // A null string fails with a FormatException naming <null>, and Guid.Empty with
      // ArgumentException; a null driver name throws NullReferenceException, and a blank one
      // ArgumentException.
      Assert.Contains("<null>", Assert.Throws<FormatException>(() => Tracking.GetProductsKeyPath((string)null)).Message);
      Assert.Throws<FormatException>(() => Tracking.GetLaunchApplicationsKeyPath("not a guid"));
      Assert.Throws<ArgumentException>(() => Tracking.GetProductsKeyPath(Guid.Empty));
      Assert.Throws<NullReferenceException>(() => Tracking.GetDriversKeyPath(null));
      Assert.Throws<ArgumentException>(() => Tracking.GetDriversKeyPath(" "));
    }

    [Theory]
    [InlineData(RegistryRoot.ClassesRoot, "HKEY_CLASSES_ROOT")]
    [InlineData(RegistryRoot.CurrentUser, "HKEY_CURRENT_USER")]
    [InlineData(RegistryRoot.LocalMachine, "HKEY_LOCAL_MACHINE")]
    [InlineData(RegistryRoot.Users, "HKEY_USERS")]
    public void FullKeyPathStartsWithTheRootsName(RegistryRoot root, string rootName)
    {
      // The root's full hive name is joined to the key with Path.Combine.
      Assert.Equal(Path.Combine(rootName, @"Software\Intel"), new TrackingEntryKey() { Root = root, Key = @"Software\Intel" }.FullKeyPath);
    }

    [Fact]
    public void FullKeyPathRefusesOtherRoots()
    {
      // The exception comes from the FullKeyPath getter, which Assert.Throws runs inside the
      // lambda.
      Assert.Throws<NotSupportedException>(() => new TrackingEntryKey() { Root = RegistryRoot.UserOrMachine, Key = "Software" }.FullKeyPath);
    }
  }
}
