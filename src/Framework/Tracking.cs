/*
 * Reads installation tracking records from the local machine registry and turns them into linked
 * product, driver and UWP application entry objects. Three private readers handle three key
 * layouts: IIF products, SDF products and drivers, and SecureDeployment products, drivers and UWP
 * applications. Each reader runs once per registry view and skips any record whose GUID values do
 * not parse. Within one view, drivers and UWP applications are matched to products by product code
 * and linked both ways, so either side can reach the other. The public Get…TrackingEntries
 * overloads choose readers by TrackingVersion flags and merge the results with Distinct; the
 * driver and UWP lists are flattened out of the products' links, and static helpers also build key
 * paths and write the whole graph to the log.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
namespace Intel.Deployment.Framework
{

    /// <summary>
    /// Holds only static members: key path constants and builders, the readers, and the log
    /// writers. The one static field is the cached array of registry views.
    /// </summary>
    public class Tracking
    {
        /// <summary>
        /// Root and path are kept as separate strings for callers that format keys themselves. The
        /// readers in this class open RegistryHive.LocalMachine directly and do not read
        /// BaseKeyRoot.
        /// </summary>
        public const String BaseKeyRoot = "HKLM";
        public const String BaseKeyPath = @"Software\Intel\SecureDeployment";

        /// <summary>
        /// Private, so outside code reaches a product key only through GetProductsKeyPath, which
        /// validates the upgrade code. The v1.1 reader opens this key directly and also uses it as
        /// the prefix of each product's TrackingKey.
        /// </summary>
        private const String ProductsKeyPath = @"Software\Intel\SecureDeployment\Products";
        /// <summary>
        /// The v1.1 reader enumerates the subkeys of this key and the UWP key below it.
        /// GetDriversKeyPath appends a single key name to this path.
        /// </summary>
        public const String DriversKeyPath = @"Software\Intel\SecureDeployment\Drivers";
        public const String UwpApplicationKeyPath = @"Software\Intel\SecureDeployment\UWPApplications";

        /// <summary>
        /// Names the subkey under a product key whose values map application names to start
        /// commands. The v1.1 reader reads it, and GetLaunchApplicationsKeyPath uses it to build
        /// paths.
        /// </summary>
        private const String LaunchApplicationsKeyName = "LaunchApplications";

        /// <summary>
        /// Per-user constants under HKCU. The path text equals BaseKeyPath but refers to the
        /// current user's hive, and no method in this class opens these keys.
        /// </summary>
        public const String UserSpaceKeyRoot = "HKCU";
        private const String BaseKeyPath_CurrentUser = @"Software\Intel\SecureDeployment";
        public const String ShortcutsKeyPath = BaseKeyPath_CurrentUser + @"\Shortcuts";
        private const String UserSpaceKeyPath = BaseKeyPath_CurrentUser + @"\UserSpace";
        /// <summary>
        /// Built by plain concatenation, so each constant extends the one before it;
        /// UserSpaceDirectoryPermissionsKeyPath, for example, expands to
        /// Software\...\SecureDeployment\UserSpace\Directories\Permissions.
        /// </summary>
        public const String UserSpaceFilesKeyPath = UserSpaceKeyPath + @"\Files";
        public const String UserSpaceDirectoriesKeyPath = UserSpaceKeyPath + @"\Directories";
        public const String UserSpaceDirectoryPermissionsKeyPath = UserSpaceDirectoriesKeyPath + @"\Permissions";

        /// <summary>
        /// Backing field for AllRegistryViews; it stays null until the property is first read.
        /// </summary>
        private static RegistryView[] _AllRegistryViews;
        /// <summary>
        /// Views scanned when a caller passes a null or empty view array: 32-bit first, then
        /// 64-bit. Within each reader's result, entries from the 32-bit view therefore come before
        /// those from the 64-bit view.
        /// </summary>
        private static RegistryView[] AllRegistryViews
        {
            // Created on first access and reused afterwards; the readers only iterate the array,
            // so one shared instance serves them all. There is no locking, so two first calls at
            // the same moment can each build an array, both with the same contents.
            get { return (_AllRegistryViews ?? (_AllRegistryViews = new[] { RegistryView.Registry32, RegistryView.Registry64 })); }
        }

        /// <summary>
        /// Parses the text into a Guid and delegates, so the string and Guid overloads give the
        /// same path for the same code. Any form Guid.TryParse accepts works, with or without
        /// braces and hyphens. A null or non-GUID string throws FormatException, and the message
        /// shows &lt;null&gt; when the input is null.
        /// </summary>
        public static String GetProductsKeyPath(String upgradeCode)
        {
            Guid guid;
            if (Guid.TryParse(upgradeCode, out guid))
            {
                return GetProductsKeyPath(guid);
            }
            else
            {
                throw new FormatException("Invalid GUID value: " + (upgradeCode ?? "<null>"));
            }
        }

        /// <summary>
        /// Builds the path of one product key under ProductsKeyPath and rejects Guid.Empty with
        /// ArgumentException, so every returned path names a specific product.
        /// </summary>
        public static String GetProductsKeyPath(Guid upgradeCode)
        {
            if (upgradeCode == Guid.Empty)
            {
                throw new ArgumentException("Cannot use an empty GUID value.", "upgradeCode");
            }

            // TypeFormatting.Format decides how the GUID is written in the path, so the exact
            // shape of the key name, such as braces or letter case, is set there.
            return String.Format("{0}\\{1}", ProductsKeyPath, TypeFormatting.Format(upgradeCode));
        }

        /// <summary>
        /// Both launch-path overloads delegate to GetProductsKeyPath and append LaunchApplications.
        /// They therefore throw FormatException and ArgumentException for bad codes in the same way
        /// it does.
        /// </summary>
        public static String GetLaunchApplicationsKeyPath(String upgradeCode)
        {
            return String.Format("{0}\\{1}", GetProductsKeyPath(upgradeCode), LaunchApplicationsKeyName);
        }

        public static String GetLaunchApplicationsKeyPath(Guid upgradeCode)
        {
            return String.Format("{0}\\{1}", GetProductsKeyPath(upgradeCode), LaunchApplicationsKeyName);
        }

        /// <summary>
        /// Appends one key name to DriversKeyPath. The name is checked only for null and blank, so
        /// a name that contains backslashes produces a deeper path.
        /// </summary>
        public static String GetDriversKeyPath(String keyName)
        {
            if (keyName == null)
            {
                // Null is tested first because the blank check that follows calls a method on the
                // name.
                throw new NullReferenceException("Cannot use a null-value key name.");
            }

            // Whatever IsBlank reports as blank is rejected with ArgumentException, which names
            // the keyName parameter.
            if (keyName.IsBlank())
            {
                throw new ArgumentException("Cannot use a blank key name.", "keyName");
            }

            return String.Format("{0}\\{1}", DriversKeyPath, keyName);
        }


        /// <summary>
        /// Start of the driver overload chain. Omitted arguments become TrackingVersion.Unknown and
        /// a null view array, and the readers expand both defaults into every reader and both
        /// default views.
        /// </summary>
        public static List<DriverTrackingEntry> GetDriverTrackingEntries()
        {
            // A bare null binds to the params RegistryView[] overload rather than the
            // TrackingVersion one, because null cannot convert to an enum. The array passed on is
            // null, which the readers replace with the default views.
            return GetDriverTrackingEntries(null);
        }

        public static List<DriverTrackingEntry> GetDriverTrackingEntries(params RegistryView[] registryViews)
        {
            return GetDriverTrackingEntries(TrackingVersion.Unknown, registryViews);
        }

        public static List<DriverTrackingEntry> GetDriverTrackingEntries(TrackingVersion trackingVersion)
        {
            return GetDriverTrackingEntries(trackingVersion, null);
        }

        /// <summary>
        /// Drivers are not read on their own: the full product graph is built and each product's
        /// TrackedDrivers is flattened. A driver whose product codes match no product read in the
        /// same view is therefore missing from the result.
        /// </summary>
        public static List<DriverTrackingEntry> GetDriverTrackingEntries(TrackingVersion trackingVersion, params RegistryView[] registryViews)
        {
            // A driver linked to two products is reached once through each product; Distinct keeps
            // only its first occurrence, in product order.
            return GetProductTrackingEntries(trackingVersion, registryViews).SelectMany(productTrackingEntry => productTrackingEntry.TrackedDrivers).Distinct().ToList();
        }


        /// <summary>
        /// Start of the UWP overload chain, with the same defaults as the driver chain: Unknown and
        /// a null view array.
        /// </summary>
        public static List<UwpApplicationTrackingEntry> GetUwpApplicationTrackingEntries()
        {
            // As with the driver chain, null binds to the params RegistryView[] overload and
            // arrives as a null view array.
            return GetUwpApplicationTrackingEntries(null);
        }

        public static List<UwpApplicationTrackingEntry> GetUwpApplicationTrackingEntries(params RegistryView[] registryViews)
        {
            return GetUwpApplicationTrackingEntries(TrackingVersion.Unknown, registryViews);
        }

        public static List<UwpApplicationTrackingEntry> GetUwpApplicationTrackingEntries(TrackingVersion trackingVersion)
        {
            return GetUwpApplicationTrackingEntries(trackingVersion, null);
        }

        /// <summary>
        /// Flattens TrackedUwpApplications the same way the driver list is flattened. Only the v1.1
        /// reader fills those lists, so a filter of IIF_v4_0 or SecureDeployment_v1_0 alone returns
        /// an empty list.
        /// </summary>
        public static List<UwpApplicationTrackingEntry> GetUwpApplicationTrackingEntries(TrackingVersion trackingVersion, params RegistryView[] registryViews)
        {
            return GetProductTrackingEntries(trackingVersion, registryViews).SelectMany(productTrackingEntry => productTrackingEntry.TrackedUwpApplications).Distinct().ToList();
        }


        public static List<ProductTrackingEntry> GetProductTrackingEntries()
        {
            return GetProductTrackingEntries(null);
        }

        public static List<ProductTrackingEntry> GetProductTrackingEntries(params RegistryView[] registryViews)
        {
            return GetProductTrackingEntries(TrackingVersion.Unknown, registryViews);
        }

        public static List<ProductTrackingEntry> GetProductTrackingEntries(TrackingVersion trackingVersion)
        {
            return GetProductTrackingEntries(trackingVersion, null);
        }

        /// <summary>
        /// Chooses which readers run. When HasFlag(Unknown) is true, all three run. Otherwise, each
        /// of IIF_v4_0, SecureDeployment_v1_0 and SecureDeployment_v1_1 found in the value runs its
        /// own reader, so a combined flag value reads several layouts.
        /// </summary>
        public static List<ProductTrackingEntry> GetProductTrackingEntries(TrackingVersion trackingVersion, params RegistryView[] registryViews)
        {
            List<ProductTrackingEntry> productTrackingEntries = new List<ProductTrackingEntry>();

            // Results are appended in reader order: IIF, then SDF v1.0, then v1.1.
            if (trackingVersion.HasFlag(TrackingVersion.Unknown))
            {
                productTrackingEntries.AddRange(GetProductTrackingEntries_IIF_v4_0(registryViews));
                productTrackingEntries.AddRange(GetProductTrackingEntries_SecureDeployment_v1_0(registryViews));
                productTrackingEntries.AddRange(GetProductTrackingEntries_SecureDeployment_v1_1(registryViews));
            }
            else
            {
                // These checks are independent ifs, not else-ifs, so every flag present in the
                // value contributes its reader.
                if (trackingVersion.HasFlag(TrackingVersion.IIF_v4_0))
                {
                    productTrackingEntries.AddRange(GetProductTrackingEntries_IIF_v4_0(registryViews));
                }

                if (trackingVersion.HasFlag(TrackingVersion.SecureDeployment_v1_0))
                {
                    productTrackingEntries.AddRange(GetProductTrackingEntries_SecureDeployment_v1_0(registryViews));
                }

                if (trackingVersion.HasFlag(TrackingVersion.SecureDeployment_v1_1))
                {
                    productTrackingEntries.AddRange(GetProductTrackingEntries_SecureDeployment_v1_1(registryViews));
                }
            }

            // Distinct keeps the first occurrence of each entry and relies on
            // ProductTrackingEntry's equality to merge entries from different readers. It returns
            // the same objects, so the links the readers built stay in place.
            return productTrackingEntries.Distinct().ToList();
        }

        /// <summary>
        /// Reads the IIF layout. Each GUID-named subkey of the IIF Products key holds one product's
        /// values. Under it, a subkey named after the product code holds a Drivers key, whose value
        /// names are component GUIDs and whose data are driver store locations. Drivers are created
        /// as children of the product they were found under, so this reader needs no separate
        /// linking pass.
        /// </summary>
        private static List<ProductTrackingEntry> GetProductTrackingEntries_IIF_v4_0(params RegistryView[] registryViews)
        {
            List<ProductTrackingEntry> productTrackingEntries = new List<ProductTrackingEntry>();

            // A null or empty view array falls back to both default views. A caller-given array is
            // scanned in its own order, and a view listed twice is read twice.
            if (registryViews == null || registryViews.Length == 0)
            {
                registryViews = Tracking.AllRegistryViews;
            }

            foreach (RegistryView registryView in registryViews)
            {
                // Per-view buffer. Distinct runs on it before it joins the overall list, and runs
                // again on return.
                List<ProductTrackingEntry> productTrackingEntries_Internal = new List<ProductTrackingEntry>();
                // OpenBaseKey picks the 32- or 64-bit view. On 64-bit Windows the two views can
                // hold different data at the same path, so one product can be found once per view,
                // and TrackingKey.View tells the copies apart.
                using (RegistryKey registryKey_Machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    // OpenSubKey returns null when the key is absent, which happens when no
                    // product uses this layout. The null check turns that into an empty result
                    // instead of an exception.
                    using (RegistryKey productsRegistryKey = registryKey_Machine.OpenSubKey(@"Software\Intel\IIF\Products"))
                    {
                        if (productsRegistryKey != null)
                        {
                            foreach (String upgradeCodeString in productsRegistryKey.GetSubKeyNames())
                            {
                                Guid upgradeCode;
                                // Subkeys whose names are not GUIDs are ignored; a stray subkey
                                // named Settings, for example, produces no entry.
                                if (Guid.TryParse(upgradeCodeString, out upgradeCode))
                                {
                                    using (RegistryKey upgradeCodeRegistryKey = productsRegistryKey.OpenSubKey(upgradeCodeString))
                                    {
                                        if (upgradeCodeRegistryKey != null)
                                        {
                                            // Values are read with as String, so a missing value
                                            // or one stored as a non-string type, such as a DWORD,
                                            // becomes null instead of throwing.
                                            String productCodeString = upgradeCodeRegistryKey.GetValue("ProductCode") as String;
                                            String packageCodeString = upgradeCodeRegistryKey.GetValue("PackageCode") as String;
                                            String productName = upgradeCodeRegistryKey.GetValue("ProductName") as String;
                                            String productVersion = upgradeCodeRegistryKey.GetValue("ProductVersion") as String;
                                            // This layout has a single InstallerVersion value; the
                                            // entry below stores it as both SetupFrameworkVersion
                                            // and CustomSetupVersion.
                                            String setupFrameworkVersion = upgradeCodeRegistryKey.GetValue("InstallerVersion") as String;
                                            String installFolder = upgradeCodeRegistryKey.GetValue("InstallFolder") as String;
                                            String launchApplication = upgradeCodeRegistryKey.GetValue("LaunchApplication") as String;
                                            String bundleProviderKey = upgradeCodeRegistryKey.GetValue("BundleProviderKey") as String;
                                            String bundleArpPath = upgradeCodeRegistryKey.GetValue("BundleArpPath") as String;
                                            String msiArpPath = upgradeCodeRegistryKey.GetValue("MsiArpPath") as String;

                                            Guid productCode;
                                            // A product needs both ProductCode and PackageCode to
                                            // parse as GUIDs; otherwise the whole upgrade-code
                                            // subkey is skipped, drivers included. The continue
                                            // leaves the using block, so the opened key is still
                                            // disposed.
                                            if (!Guid.TryParse(productCodeString, out productCode))
                                            {
                                                continue;
                                            }

                                            Guid packageCode;
                                            if (!Guid.TryParse(packageCodeString, out packageCode))
                                            {
                                                continue;
                                            }

                                            // TrackingKey records where the entry came from:
                                            // layout, view, machine root, and the product key
                                            // path. Path.Combine joins the parts with a backslash
                                            // on Windows.
                                            var productEntry = new ProductTrackingEntry()
                                            {
                                                TrackingVersion = TrackingVersion.IIF_v4_0,
                                                UpgradeCode = upgradeCode,
                                                ProductCode = productCode,
                                                PackageCode = packageCode,
                                                ProductName = productName,
                                                ProductVersion = productVersion,
                                                SetupFrameworkVersion = setupFrameworkVersion,
                                                CustomSetupVersion = setupFrameworkVersion,
                                                InstallFolder = installFolder,
                                                BundleProviderKey = bundleProviderKey,
                                                BundleArpPath = bundleArpPath,
                                                MsiArpPath = msiArpPath,

                                                TrackingKey = new TrackingEntryKey()
                                                {
                                                    TrackingVersion = TrackingVersion.IIF_v4_0,
                                                    View = registryView,
                                                    Root = Microsoft.Deployment.WindowsInstaller.RegistryRoot.LocalMachine,
                                                    Key = System.IO.Path.Combine(@"Software\Intel\IIF\Products", upgradeCodeString),
                                                },
                                            };
                                            // The layout has a single LaunchApplication value. It
                                            // is stored under the fixed name LaunchApplication,
                                            // giving it the same name-to-command shape that the
                                            // v1.1 LaunchApplications key produces. The command is
                                            // null when the value is missing.
                                            productEntry.LaunchApplications.Add("LaunchApplication", launchApplication);

                                            // Added before its drivers are attached. The list
                                            // holds the same object, so drivers added below are
                                            // visible through it.
                                            productTrackingEntries_Internal.Add(productEntry);

                                            // Only the subkey whose name parses to the product
                                            // code read above supplies drivers. Subkeys named for
                                            // other product codes under the same upgrade code are
                                            // ignored.
                                            foreach (String thisProductCodeString in upgradeCodeRegistryKey.GetSubKeyNames())
                                            {
                                                Guid thisProductCode;
                                                // The comparison is between parsed GUIDs, so a
                                                // subkey name with different braces or letter case
                                                // from the ProductCode value still matches.
                                                if (Guid.TryParse(thisProductCodeString, out thisProductCode) && thisProductCode.Equals(productCode))
                                                {
                                                    // Opens the product-code subkey's Drivers key
                                                    // relative to the upgrade-code key; Path.Combine
                                                    // inserts the backslash that registry paths use as a
                                                    // separator.
                                                    using (RegistryKey driversRegistryKey = upgradeCodeRegistryKey.OpenSubKey(System.IO.Path.Combine(thisProductCodeString, "Drivers")))
                                                    {
                                                        // A product-code subkey without a Drivers key adds
                                                        // no drivers, and the loop moves on to the next
                                                        // subkey name.
                                                        if (driversRegistryKey == null)
                                                        {
                                                            continue;
                                                        }

                                                        // Value names that IsBlank reports as blank are
                                                        // filtered out. The filter is deferred, so Count and
                                                        // the loop below each enumerate the value names
                                                        // again.
                                                        IEnumerable<String> driverValueNames = driversRegistryKey.GetValueNames().Where(valueName => !valueName.IsBlank());
                                                        if (driverValueNames.Count() == 0)
                                                        {
                                                            continue;
                                                        }

                                                        // RegistryKey.Name begins with the hive, as in
                                                        // HKEY_LOCAL_MACHINE\Software\...\Drivers.
                                                        String keyName = driversRegistryKey.Name;
                                                        // Cutting at the first separator removes the hive
                                                        // and keeps the leading backslash:
                                                        // HKEY_LOCAL_MACHINE\Software\...\Drivers becomes
                                                        // \Software\...\Drivers, which is then stored as the
                                                        // driver's TrackingKey path.
                                                        keyName = keyName.Substring(keyName.IndexOfAny(new char[] { '\\', System.IO.Path.DirectorySeparatorChar }));

                                                        foreach (String valueName in driverValueNames)
                                                        {
                                                            Guid componentGuid;
                                                            // Only GUID-named values count as drivers. The GUID
                                                            // becomes ComponentGuid, and the value data becomes
                                                            // the driver store location, which is null when the
                                                            // data is not a string.
                                                            if (Guid.TryParse(valueName, out componentGuid))
                                                            {
                                                                String driverStoreLocation = driversRegistryKey.GetValue(valueName) as String;

                                                                // IIF drivers have no published location and belong
                                                                // only to the product they were found under. Their
                                                                // TrackingKey also sets Name and Value, so it
                                                                // identifies the exact registry value and not just
                                                                // the key.
                                                                var driverEntry = new DriverTrackingEntry()
                                                                {
                                                                    TrackingVersion = TrackingVersion.IIF_v4_0,
                                                                    ComponentGuid = componentGuid,
                                                                    DriverStoreLocation = driverStoreLocation,
                                                                    PublishedLocation = null,
                                                                    ProductCodes = new List<Guid>() { productCode },
                                                                    ProductCodeStrings = new List<String>() { thisProductCodeString },

                                                                    TrackingKey = new TrackingEntryKey()
                                                                    {
                                                                        TrackingVersion = TrackingVersion.IIF_v4_0,
                                                                        View = registryView,
                                                                        Root = Microsoft.Deployment.WindowsInstaller.RegistryRoot.LocalMachine,
                                                                        Key = keyName,
                                                                        Name = valueName,
                                                                        Value = driverStoreLocation,
                                                                    },
                                                                };

                                                                // Links both ways, so either entry reaches the
                                                                // other. GetDriverTrackingEntries finds drivers only
                                                                // through the product side of this link.
                                                                productEntry.TrackedDrivers.Add(driverEntry);
                                                                driverEntry.TrackedProducts.Add(productEntry);
                                                            }
                                                        }
                                                    }
                                                }
                                            }


                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Deduplicates within the view before merging. The other view produces new objects
                // even from identical registry data, so whether the two merge depends on entry
                // equality.
                productTrackingEntries.AddRange(productTrackingEntries_Internal.Distinct());
            }

            // A final Distinct across all views scanned.
            return productTrackingEntries.Distinct().ToList();
        }

        /// <summary>
        /// Reads the SDF layout, where products and drivers sit in sibling keys. Products use the
        /// same values as in the IIF layout, and drivers name their products through a Products
        /// multi-string. Both lists are filled for one view, and then a matching pass links each
        /// driver to every product of that view whose ProductCode appears in the driver's list.
        /// </summary>
        private static List<ProductTrackingEntry> GetProductTrackingEntries_SecureDeployment_v1_0(params RegistryView[] registryViews)
        {
            List<ProductTrackingEntry> productTrackingEntries = new List<ProductTrackingEntry>();

            if (registryViews == null || registryViews.Length == 0)
            {
                registryViews = Tracking.AllRegistryViews;
            }

            foreach (RegistryView registryView in registryViews)
            {
                // Both buffers are per view, so a product is linked only to drivers read from the
                // same view.
                List<ProductTrackingEntry> productTrackingEntries_Internal = new List<ProductTrackingEntry>();
                List<DriverTrackingEntry> driverTrackingEntries_Internal = new List<DriverTrackingEntry>();

                using (RegistryKey registryKey_Machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {

                    // The product record is read as in the IIF reader, except that SetupVersion
                    // replaces InstallerVersion and no launch application is read.
                    using (RegistryKey productsRegistryKey = registryKey_Machine.OpenSubKey(@"Software\Intel\SDF\Products"))
                    {
                        if (productsRegistryKey != null)
                        {
                            foreach (String upgradeCodeString in productsRegistryKey.GetSubKeyNames())
                            {
                                Guid upgradeCode;
                                if (Guid.TryParse(upgradeCodeString, out upgradeCode))
                                {
                                    using (RegistryKey upgradeCodeRegistryKey = productsRegistryKey.OpenSubKey(upgradeCodeString))
                                    {
                                        if (upgradeCodeRegistryKey != null)
                                        {
                                            String productCodeString = upgradeCodeRegistryKey.GetValue("ProductCode") as String;
                                            String packageCodeString = upgradeCodeRegistryKey.GetValue("PackageCode") as String;
                                            String productName = upgradeCodeRegistryKey.GetValue("ProductName") as String;
                                            String productVersion = upgradeCodeRegistryKey.GetValue("ProductVersion") as String;
                                            // SetupVersion fills both version fields below, just
                                            // as InstallerVersion does in the IIF reader.
                                            String setupVersion = upgradeCodeRegistryKey.GetValue("SetupVersion") as String;
                                            String installFolder = upgradeCodeRegistryKey.GetValue("InstallFolder") as String;
                                            String bundleProviderKey = upgradeCodeRegistryKey.GetValue("BundleProviderKey") as String;
                                            String bundleArpPath = upgradeCodeRegistryKey.GetValue("BundleArpPath") as String;
                                            String msiArpPath = upgradeCodeRegistryKey.GetValue("MsiArpPath") as String;

                                            Guid productCode;
                                            if (!Guid.TryParse(productCodeString, out productCode))
                                            {
                                                continue;
                                            }

                                            Guid packageCode;
                                            if (!Guid.TryParse(packageCodeString, out packageCode))
                                            {
                                                continue;
                                            }

                                            // No launch applications are read for this layout, so
                                            // none are added to the entry.
                                            productTrackingEntries_Internal.Add(new ProductTrackingEntry()
                                            {
                                                TrackingVersion = TrackingVersion.SecureDeployment_v1_0,
                                                UpgradeCode = upgradeCode,
                                                ProductCode = productCode,
                                                PackageCode = packageCode,
                                                ProductName = productName,
                                                ProductVersion = productVersion,
                                                SetupFrameworkVersion = setupVersion,
                                                CustomSetupVersion = setupVersion,
                                                InstallFolder = installFolder,
                                                BundleProviderKey = bundleProviderKey,
                                                BundleArpPath = bundleArpPath,
                                                MsiArpPath = msiArpPath,

                                                TrackingKey = new TrackingEntryKey()
                                                {
                                                    TrackingVersion = TrackingVersion.SecureDeployment_v1_0,
                                                    View = registryView,
                                                    Root = Microsoft.Deployment.WindowsInstaller.RegistryRoot.LocalMachine,
                                                    Key = System.IO.Path.Combine(@"Software\Intel\SDF\Products", upgradeCodeString),
                                                },
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Drivers are read from the same view's base key after the products key has
                    // been closed.
                    using (RegistryKey driversRegistryKey = registryKey_Machine.OpenSubKey(@"Software\Intel\SDF\Drivers"))
                    {
                        if (driversRegistryKey != null)
                        {
                            foreach (String driverNameAndHash in driversRegistryKey.GetSubKeyNames())
                            {
                                // The pattern is not anchored and the 32 characters may be any
                                // letters or digits. mydriver_ followed by 32 such characters
                                // matches even with text after it, while a name with nothing
                                // before the underscore, or with fewer characters after it, is
                                // skipped.
                                if (Regex.IsMatch(driverNameAndHash, @".+_[a-zA-Z0-9]{32}")) //Driver name underscore (32-hex-chars hash)
                                {
                                    using (RegistryKey driverRegistryKey = driversRegistryKey.OpenSubKey(driverNameAndHash))
                                    {
                                        String driverStoreLocation = driverRegistryKey.GetValue("DriverStoreLocation") as String;
                                        // Products must be a multi-string value, for which
                                        // GetValue returns String[]. Any other type, or a missing
                                        // value, gives null, and the driver is skipped.
                                        String[] productCodeStrings = driverRegistryKey.GetValue("Products") as String[];
                                        String publishedLocation = driverRegistryKey.GetValue("PublishedLocation") as String;

                                        // A driver with no product list could never be linked, so
                                        // it is skipped before any parsing.
                                        if (productCodeStrings == null || !productCodeStrings.Any())
                                        {
                                            continue;
                                        }

                                        // Unparseable codes are dropped one at a time, and the
                                        // driver is kept if at least one code parses. For example,
                                        // {A, junk, B} gives ProductCodes [A, B], while
                                        // ProductCodeStrings keeps all three raw strings.
                                        List<Guid> productCodes = new List<Guid>();
                                        foreach (String productCodeString in productCodeStrings)
                                        {
                                            Guid productCode;
                                            if (Guid.TryParse(productCodeString, out productCode))
                                            {
                                                productCodes.Add(productCode);
                                            }
                                        }

                                        // A driver left with no parsed codes could never match a
                                        // product, so it is skipped.
                                        if (!productCodes.Any())
                                        {
                                            continue;
                                        }

                                        // SDF drivers carry no component GUID, so ComponentGuid is
                                        // left as a default Guid. The TrackingKey points at the
                                        // driver's own subkey and, unlike IIF drivers, has no Name
                                        // or Value.
                                        driverTrackingEntries_Internal.Add(new DriverTrackingEntry()
                                        {
                                            TrackingVersion = TrackingVersion.SecureDeployment_v1_0,
                                            DriverStoreLocation = driverStoreLocation,
                                            ProductCodes = productCodes,
                                            ProductCodeStrings = productCodeStrings.ToList(),
                                            PublishedLocation = publishedLocation,

                                            ComponentGuid = new Guid(),
                                            TrackingKey = new TrackingEntryKey()
                                            {
                                                TrackingVersion = TrackingVersion.SecureDeployment_v1_0,
                                                View = registryView,
                                                Root = Microsoft.Deployment.WindowsInstaller.RegistryRoot.LocalMachine,
                                                Key = System.IO.Path.Combine(@"Software\Intel\SDF\Drivers", driverNameAndHash),
                                            },
                                        });
                                    }
                                }
                            }
                        }
                    }

                    //UwpApplications did not exist in V1.0

                }

                // Linking pass: each product of this view with a non-empty ProductCode is matched
                // against every driver's code list. For example, a driver listing codes [P1, P2],
                // with products P1 and P2 both present, ends up in both products' TrackedDrivers
                // and has both products in its TrackedProducts.
                foreach (ProductTrackingEntry productTrackingEntry in productTrackingEntries_Internal)
                {
                    Guid productCode = productTrackingEntry.ProductCode;
                    // A product whose code parsed to Guid.Empty is not linked to any driver.
                    if (!productCode.Equals(Guid.Empty))
                    {
                        foreach (DriverTrackingEntry driverTrackingEntry in driverTrackingEntries_Internal)
                        {
                            // Drivers read above always have at least one parsed code; the check
                            // also guards against a null list.
                            if (driverTrackingEntry.ProductCodes != null && driverTrackingEntry.ProductCodes.Any())
                            {
                                foreach (Guid driverTrackedProductCode in driverTrackingEntry.ProductCodes)
                                {
                                    // A link is made only when the driver's code is non-empty and
                                    // equal to the product's code.
                                    if (!driverTrackedProductCode.Equals(Guid.Empty) && driverTrackedProductCode.Equals(productTrackingEntry.ProductCode))
                                    {
                                        productTrackingEntry.TrackedDrivers.Add(driverTrackingEntry);
                                        driverTrackingEntry.TrackedProducts.Add(productTrackingEntry);
                                    }
                                }
                            }
                        }
                    }
                }

                // Only products are kept. A driver that matched no product is not kept anywhere
                // and cannot be found through the results.
                productTrackingEntries.AddRange(productTrackingEntries_Internal.Distinct());
            }

            return productTrackingEntries.Distinct().ToList();
        }

        /// <summary>
        /// Reads the current layout rooted at this class's own key constants, where products,
        /// drivers and UWP applications each sit under a separate key. Drivers and UWP applications
        /// name their products through a Products multi-string. Unlike the older layouts, each
        /// record can carry a TrackingVersion value that overrides the default, and products read a
        /// LaunchApplications subkey. After one view is read, drivers and UWP applications are
        /// linked to that view's products by product code.
        /// </summary>
        private static List<ProductTrackingEntry> GetProductTrackingEntries_SecureDeployment_v1_1(params RegistryView[] registryViews)
        {
            List<ProductTrackingEntry> productTrackingEntries = new List<ProductTrackingEntry>();

            if (registryViews == null || registryViews.Length == 0)
            {
                registryViews = Tracking.AllRegistryViews;
            }

            foreach (RegistryView registryView in registryViews)
            {
                // Three per-view buffers; links are made only among entries read from the same
                // view.
                List<ProductTrackingEntry> productTrackingEntries_Internal = new List<ProductTrackingEntry>();
                List<DriverTrackingEntry> driverTrackingEntries_Internal = new List<DriverTrackingEntry>();
                List<UwpApplicationTrackingEntry> uwpApplicationTrackingEntries_Internal = new List<UwpApplicationTrackingEntry>();

                using (RegistryKey registryKey_Machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    // Uses ProductsKeyPath, so this reader and GetProductsKeyPath refer to the
                    // same location.
                    using (RegistryKey productsRegistryKey = registryKey_Machine.OpenSubKey(ProductsKeyPath))
                    {
                        if (productsRegistryKey != null)
                        {
                            foreach (String upgradeCodeString in productsRegistryKey.GetSubKeyNames())
                            {
                                Guid upgradeCode;
                                if (Guid.TryParse(upgradeCodeString, out upgradeCode))
                                {
                                    using (RegistryKey upgradeCodeRegistryKey = productsRegistryKey.OpenSubKey(upgradeCodeString))
                                    {
                                        if (upgradeCodeRegistryKey != null)
                                        {
                                            String productCodeString = upgradeCodeRegistryKey.GetValue("ProductCode") as String;
                                            String packageCodeString = upgradeCodeRegistryKey.GetValue("PackageCode") as String;
                                            String productName = upgradeCodeRegistryKey.GetValue("ProductName") as String;
                                            String productVersion = upgradeCodeRegistryKey.GetValue("ProductVersion") as String;

                                            // TrackingVersion is stored as text. Separate
                                            // SetupFrameworkVersion and CustomSetupVersion values
                                            // replace the single version value of the older
                                            // layouts.
                                            String trackingVersionString = upgradeCodeRegistryKey.GetValue("TrackingVersion") as String;
                                            String setupFrameworkVersion = upgradeCodeRegistryKey.GetValue("SetupFrameworkVersion") as String;
                                            String customSetupVersion = upgradeCodeRegistryKey.GetValue("CustomSetupVersion") as String;

                                            String installFolder = upgradeCodeRegistryKey.GetValue("InstallFolder") as String;
                                            String bundleProviderKey = upgradeCodeRegistryKey.GetValue("BundleProviderKey") as String;
                                            String bundleArpPath = upgradeCodeRegistryKey.GetValue("BundleArpPath") as String;
                                            String msiArpPath = upgradeCodeRegistryKey.GetValue("MsiArpPath") as String;

                                            Guid productCode;
                                            if (!Guid.TryParse(productCodeString, out productCode))
                                            {
                                                continue;
                                            }

                                            Guid packageCode;
                                            if (!Guid.TryParse(packageCodeString, out packageCode))
                                            {
                                                continue;
                                            }

                                            // Starts from SecureDeployment_v1_1 and uses the
                                            // stored value only when it is a string holding an
                                            // integer that names a declared TrackingVersion
                                            // member. A stored DWORD reads as null through as
                                            // String and keeps the default, as do text such as abc
                                            // and numbers outside the enum. Enum.IsDefined with an
                                            // int matches only declared values, so a flag
                                            // combination that is not itself declared is also
                                            // rejected.
                                            TrackingVersion trackingVersion = TrackingVersion.SecureDeployment_v1_1;
                                            Int32 trackingVersionInt;
                                            if (trackingVersionString != null)
                                            {
                                                if (int.TryParse(trackingVersionString, out trackingVersionInt))
                                                {
                                                    if (Enum.IsDefined(typeof(TrackingVersion), trackingVersionInt))
                                                    {
                                                        trackingVersion = (TrackingVersion) trackingVersionInt;
                                                    }
                                                }
                                            }

                                            // The resolved version is set on both the entry and
                                            // its TrackingKey, so the two always agree.
                                            var productEntry = new ProductTrackingEntry()
                                            {
                                                TrackingVersion = trackingVersion,
                                                UpgradeCode = upgradeCode,
                                                ProductCode = productCode,
                                                PackageCode = packageCode,
                                                ProductName = productName,
                                                ProductVersion = productVersion,
                                                SetupFrameworkVersion = setupFrameworkVersion,
                                                CustomSetupVersion = customSetupVersion,
                                                InstallFolder = installFolder,
                                                BundleProviderKey = bundleProviderKey,
                                                BundleArpPath = bundleArpPath,
                                                MsiArpPath = msiArpPath,

                                                TrackingKey = new TrackingEntryKey()
                                                {
                                                    TrackingVersion = trackingVersion,
                                                    View = registryView,
                                                    Root = Microsoft.Deployment.WindowsInstaller.RegistryRoot.LocalMachine,
                                                    Key = System.IO.Path.Combine(ProductsKeyPath, upgradeCodeString),
                                                },
                                            };

                                            // Each value of the LaunchApplications subkey becomes
                                            // an application name and start command, and a
                                            // non-string value gives a null command. Value names
                                            // within one key are distinct, so each name is added
                                            // once.
                                            using (RegistryKey launchApplicationsRegistryKey = upgradeCodeRegistryKey.OpenSubKey(LaunchApplicationsKeyName))
                                            {
                                                if (launchApplicationsRegistryKey != null)
                                                {
                                                    // GetValueNames also returns the key's default value
                                                    // when it is set; its name is an empty string, so it
                                                    // would be added under that name.
                                                    foreach (String appName in launchApplicationsRegistryKey.GetValueNames())
                                                    {
                                                        String appStartCommand = launchApplicationsRegistryKey.GetValue(appName) as String;
                                                        productEntry.LaunchApplications.Add(appName, appStartCommand);
                                                    }
                                                }
                                            }

                                            // The product is added once its launch applications
                                            // are filled. Drivers and UWP applications are
                                            // attached in the linking pass below.
                                            productTrackingEntries_Internal.Add(productEntry);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Same driver record as in v1.0, plus TrackingVersion and two setup-behavior
                    // strings. Drivers are read after products, in the same view.
                    using (RegistryKey driversRegistryKey = registryKey_Machine.OpenSubKey(DriversKeyPath))
                    {
                        if (driversRegistryKey != null)
                        {
                            foreach (String driverNameAndHash in driversRegistryKey.GetSubKeyNames())
                            {
                                // Same unanchored name filter as the SDF driver reader.
                                if (Regex.IsMatch(driverNameAndHash, @".+_[a-zA-Z0-9]{32}")) //Driver name underscore (32-hex-chars hash)
                                {
                                    using (RegistryKey driverRegistryKey = driversRegistryKey.OpenSubKey(driverNameAndHash))
                                    {
                                        String trackingVersionString = driverRegistryKey.GetValue("TrackingVersion") as String;
                                        String driverStoreLocation = driverRegistryKey.GetValue("DriverStoreLocation") as String;
                                        String[] productCodeStrings = driverRegistryKey.GetValue("Products") as String[];
                                        String publishedLocation = driverRegistryKey.GetValue("PublishedLocation") as String;
                                        // Both behavior values are copied as raw strings; this
                                        // class does not interpret them.
                                        String customSetupBehavior = driverRegistryKey.GetValue("CustomSetupBehavior") as String;
                                        String deviceDriverSetupBehavior = driverRegistryKey.GetValue("DeviceDriverSetupBehavior") as String;

                                        // The same skip rules as in v1.0 apply: no multi-string
                                        // product list, or no code that parses, means the driver
                                        // is skipped.
                                        if (productCodeStrings == null || !productCodeStrings.Any())
                                        {
                                            continue;
                                        }

                                        List<Guid> productCodes = new List<Guid>();
                                        foreach (String productCodeString in productCodeStrings)
                                        {
                                            Guid productCode;
                                            if (Guid.TryParse(productCodeString, out productCode))
                                            {
                                                productCodes.Add(productCode);
                                            }
                                        }

                                        if (!productCodes.Any())
                                        {
                                            continue;
                                        }


                                        // Same version rule as for products: only a string holding
                                        // a declared enum value overrides the
                                        // SecureDeployment_v1_1 default.
                                        TrackingVersion trackingVersion = TrackingVersion.SecureDeployment_v1_1;
                                        Int32 trackingVersionInt;
                                        if (trackingVersionString != null)
                                        {
                                            if (int.TryParse(trackingVersionString, out trackingVersionInt))
                                            {
                                                if (Enum.IsDefined(typeof(TrackingVersion), trackingVersionInt))
                                                {
                                                    trackingVersion = (TrackingVersion) trackingVersionInt;
                                                }
                                            }
                                        }

                                        // As in v1.0, ComponentGuid stays a default Guid and the
                                        // TrackingKey names only the subkey. The two behavior
                                        // strings are added to the entry.
                                        var driverEntry = new DriverTrackingEntry()
                                        {
                                            TrackingVersion = trackingVersion,
                                            DriverStoreLocation = driverStoreLocation,
                                            ProductCodes = productCodes,
                                            ProductCodeStrings = productCodeStrings.ToList(),
                                            PublishedLocation = publishedLocation,

                                            ComponentGuid = new Guid(),
                                            TrackingKey = new TrackingEntryKey()
                                            {
                                                TrackingVersion = trackingVersion,
                                                View = registryView,
                                                Root = Microsoft.Deployment.WindowsInstaller.RegistryRoot.LocalMachine,
                                                Key = System.IO.Path.Combine(DriversKeyPath, driverNameAndHash),
                                            },

                                            CustomSetupBehavior = customSetupBehavior,
                                            DeviceDriverSetupBehavior = deviceDriverSetupBehavior,
                                        };

                                        driverTrackingEntries_Internal.Add(driverEntry);
                                    }
                                }
                            }
                        }
                    }

                    // UWP application records follow the driver pattern: subkey names made of a
                    // name and a hash, a Products multi-string, and at least one product code that
                    // parses.
                    using (RegistryKey uwpApplicationsRegistryKey = registryKey_Machine.OpenSubKey(UwpApplicationKeyPath))
                    {
                        if (uwpApplicationsRegistryKey != null)
                        {
                            foreach (String uwpApplicationNameAndHash in uwpApplicationsRegistryKey.GetSubKeyNames())
                            {
                                // Same unanchored name filter as for drivers.
                                if (Regex.IsMatch(uwpApplicationNameAndHash, @".+_[a-zA-Z0-9]{32}")) //UwpApplication Name underscore (32-hex-chars hash)
                                {
                                    using (RegistryKey uwpApplicationRegistryKey = uwpApplicationsRegistryKey.OpenSubKey(uwpApplicationNameAndHash))
                                    {
                                        // Package identity and location values are copied as
                                        // strings. A missing or non-string value becomes null but
                                        // does not cause the record to be skipped.
                                        String trackingVersionString = uwpApplicationRegistryKey.GetValue("TrackingVersion") as String;
                                        String name = uwpApplicationRegistryKey.GetValue("Name") as String;
                                        String packageFullName = uwpApplicationRegistryKey.GetValue("PackageFullName") as String;
                                        String packageFamilyName = uwpApplicationRegistryKey.GetValue("PackageFamilyName") as String;
                                        String version = uwpApplicationRegistryKey.GetValue("Version") as String;
                                        String installLocation = uwpApplicationRegistryKey.GetValue("InstallLocation") as String;
                                        String packageCacheLocation = uwpApplicationRegistryKey.GetValue("PackageCacheLocation") as String;
                                        String[] productCodeStrings = uwpApplicationRegistryKey.GetValue("Products") as String[];

                                        // Only the Products value can cause a UWP record to be
                                        // skipped.
                                        if (productCodeStrings == null || !productCodeStrings.Any())
                                        {
                                            continue;
                                        }

                                        List<Guid> productCodes = new List<Guid>();
                                        foreach (String productCodeString in productCodeStrings)
                                        {
                                            Guid productCode;
                                            if (Guid.TryParse(productCodeString, out productCode))
                                            {
                                                productCodes.Add(productCode);
                                            }
                                        }

                                        // As with drivers, a record with no code that parses could
                                        // never be linked, so it is skipped.
                                        if (!productCodes.Any())
                                        {
                                            continue;
                                        }


                                        // Same version rule as for products and drivers.
                                        TrackingVersion trackingVersion = TrackingVersion.SecureDeployment_v1_1;
                                        Int32 trackingVersionInt;
                                        if (trackingVersionString != null)
                                        {
                                            if (int.TryParse(trackingVersionString, out trackingVersionInt))
                                            {
                                                if (Enum.IsDefined(typeof(TrackingVersion), trackingVersionInt))
                                                {
                                                    trackingVersion = (TrackingVersion) trackingVersionInt;
                                                }
                                            }
                                        }

                                        // The TrackingKey points at the application's own subkey
                                        // under UwpApplicationKeyPath, with no Name or Value.
                                        var uwpApplicationEntry = new UwpApplicationTrackingEntry()
                                        {
                                            TrackingVersion = trackingVersion,
                                            Name = name,
                                            PackageFullName = packageFullName,
                                            PackageFamilyName = packageFamilyName,
                                            Version = version,
                                            InstallLocation = installLocation,
                                            PackageCacheLocation = packageCacheLocation,
                                            ProductCodes = productCodes,
                                            ProductCodeStrings = productCodeStrings.ToList(),

                                            TrackingKey = new TrackingEntryKey()
                                            {
                                                TrackingVersion = trackingVersion,
                                                View = registryView,
                                                Root = Microsoft.Deployment.WindowsInstaller.RegistryRoot.LocalMachine,
                                                Key = System.IO.Path.Combine(UwpApplicationKeyPath, uwpApplicationNameAndHash),
                                            }
                                        };

                                        // The record is only buffered here; it reaches the results
                                        // solely through the product links made below.
                                        uwpApplicationTrackingEntries_Internal.Add(uwpApplicationEntry);
                                    }
                                }
                            }
                        }
                    }

                }

                // Linking pass as in v1.0, extended to UWP applications. Each product of this view
                // with a non-empty ProductCode collects every driver and UWP entry whose
                // ProductCodes contains that code, and each of those gets the product in its
                // TrackedProducts.
                foreach (ProductTrackingEntry productTrackingEntry in productTrackingEntries_Internal)
                {
                    Guid productCode = productTrackingEntry.ProductCode;
                    if (!productCode.Equals(Guid.Empty))
                    {
                        foreach (DriverTrackingEntry driverTrackingEntry in driverTrackingEntries_Internal)
                        {
                            if (driverTrackingEntry.ProductCodes != null && driverTrackingEntry.ProductCodes.Any())
                            {
                                foreach (Guid driverTrackedProductCode in driverTrackingEntry.ProductCodes)
                                {
                                    if (!driverTrackedProductCode.Equals(Guid.Empty) && driverTrackedProductCode.Equals(productTrackingEntry.ProductCode))
                                    {
                                        productTrackingEntry.TrackedDrivers.Add(driverTrackingEntry);
                                        driverTrackingEntry.TrackedProducts.Add(productTrackingEntry);
                                    }
                                }
                            }
                        }

                        // UWP linking sits inside the same non-empty product-code check as driver
                        // linking, so a product with Guid.Empty gets neither.
                        foreach (UwpApplicationTrackingEntry uwpApplicationTrackingEntry in uwpApplicationTrackingEntries_Internal)
                        {
                            if (uwpApplicationTrackingEntry.ProductCodes != null && uwpApplicationTrackingEntry.ProductCodes.Any())
                            {
                                foreach (Guid trackedProductCode in uwpApplicationTrackingEntry.ProductCodes)
                                {
                                    if (!trackedProductCode.Equals(Guid.Empty) && trackedProductCode.Equals(productTrackingEntry.ProductCode))
                                    {
                                        productTrackingEntry.TrackedUwpApplications.Add(uwpApplicationTrackingEntry);
                                        uwpApplicationTrackingEntry.TrackedProducts.Add(productTrackingEntry);
                                    }
                                }
                            }
                        }
                    }
                }

                // As in the other readers, only products are kept, and unmatched drivers and UWP
                // applications cannot be reached.
                productTrackingEntries.AddRange(productTrackingEntries_Internal.Distinct());
            }

            // A final Distinct across all views scanned.
            return productTrackingEntries.Distinct().ToList();
        }

        /// <summary>
        /// Writes a header, then reads the product graph and the driver list with the same filters
        /// and logs both. Any exception is caught and logged, including one from the registry
        /// reads, so the output can stop partway without the caller seeing an error.
        /// </summary>
        public static void OutputAllEntriesToLog(TrackingVersion trackingVersion = TrackingVersion.Unknown, params RegistryView[] registryViews)
        {
            try
            {
                Log.WriteLine("Outputting all tracking entries");
                Log.WriteLine("  Tracking version: " + trackingVersion.ToString());
                // Null and empty view arrays are shown differently even though the readers treat
                // both as the default views. Otherwise the views are joined with |, for example
                // Registry32|Registry64.
                Log.WriteLine("  Registry views: {0}", registryViews == null ? "<null>" : (registryViews.Length == 0 ? "<empty>" : String.Join("|", registryViews)));
                Log.WriteLine("");

                // The two calls read the registry separately, so the driver objects in the second
                // list are new instances, not the ones nested under the products.
                List<ProductTrackingEntry> productEntries = Tracking.GetProductTrackingEntries(trackingVersion, registryViews);
                // Drivers that match no product are missing from this list too, because it is
                // flattened from product links.
                List<DriverTrackingEntry> driverEntries = Tracking.GetDriverTrackingEntries(trackingVersion, registryViews);

                Log.WriteLine("");
                Log.WriteLine("All Product Tracking Entries: " + productEntries.Count.ToString());
                Log.WriteLine("--------------------------------");
                // Each product block nests its tracked drivers, so drivers appear both there and
                // again in the standalone list below.
                foreach (ProductTrackingEntry entry in productEntries)
                {
                    OutputProductEntryToLog(entry);
                }

                Log.WriteLine("");
                Log.WriteLine("All Driver Tracking Entries: " + driverEntries.Count.ToString());
                Log.WriteLine("--------------------------------");
                // Standalone list; its drivers come from the second registry read.
                foreach (DriverTrackingEntry entry in driverEntries)
                {
                    OutputDriverEntryToLog(entry);
                }
            }
            catch (Exception ex)
            {
                // The caught exception ends the whole dump, while exceptions inside a single entry
                // are handled by the per-entry writers.
                Log.WriteException(ex, "Exception occured within OutputAllEntriesToLog.");
            }
        }

        /// <summary>
        /// Writes one product between BEGIN and END lines tagged with the entry's hash code in hex,
        /// which lets a nested driver block be told apart from its product. Missing text fields
        /// print as &lt;null&gt;. Its own try/catch keeps one failing entry from stopping the loop
        /// in OutputAllEntriesToLog.
        /// </summary>
        private static void OutputProductEntryToLog(ProductTrackingEntry entry)
        {
            try
            {
                // GetHashCode is called again for the END line, so BEGIN and END carry the same
                // tag as long as the entry's hash does not change in between.
                Log.WriteLine(String.Format("-- ProductTrackingEntry_{0:X} - BEGIN --", entry.GetHashCode()));
                Log.WriteLine("TrackingVersion:       {0}", entry.TrackingVersion.ToString());
                Log.WriteLine("UpgradeCode:           {0}", entry.UpgradeCode.ToString());
                Log.WriteLine("ProductCode:           {0}", entry.ProductCode.ToString());
                Log.WriteLine("PackageCode:           {0}", entry.PackageCode.ToString());
                Log.WriteLine("ProductName:           {0}", entry.ProductName ?? "<null>");
                Log.WriteLine("ProductVersion:        {0}", entry.ProductVersion ?? "<null>");
                Log.WriteLine("SetupFrameworkVersion: {0}", entry.SetupFrameworkVersion ?? "<null>");
                Log.WriteLine("CustomSetupVersion:    {0}", entry.CustomSetupVersion ?? "<null>");
                Log.WriteLine("InstallFolder:         {0}", entry.InstallFolder ?? "<null>");
                Log.WriteLine("BundleProviderKey:     {0}", entry.BundleProviderKey ?? "<null>");
                Log.WriteLine("BundleArpPath:         {0}", entry.BundleArpPath ?? "<null>");
                Log.WriteLine("MsiArpPath:            {0}", entry.MsiArpPath ?? "<null>");
                // Launch commands can be null; for IIF products the command is null when the
                // LaunchApplication value is missing, and such values print as <null>.
                if (entry.LaunchApplications != null)
                {
                    Log.WriteLine("LaunchApplications.Count: {0}", entry.LaunchApplications.Count);
                    foreach (KeyValuePair<String, String> appNameCommandPair in entry.LaunchApplications)
                    {
                        Log.WriteLine("LaunchApplication:     {0}: {1}", appNameCommandPair.Key ?? "<null>", appNameCommandPair.Value ?? "<null>");
                    }
                }

                Log.WriteLine("");
                // For products, the readers set neither Name nor Value on the TrackingKey, so
                // those two lines print <null>.
                Log.WriteLine("TrackingKey.TrackingVersion: {0}", entry.TrackingKey.TrackingVersion.ToString());
                Log.WriteLine("TrackingKey.Key:             {0}", entry.TrackingKey.FullKeyPath ?? "<null>");
                Log.WriteLine("TrackingKey.Name:            {0}", entry.TrackingKey.Name ?? "<null>");
                Log.WriteLine("TrackingKey.Value:           {0}", entry.TrackingKey.Value ?? "<null>");

                // Tracked drivers are written in full inside the product block, so a driver shared
                // by two products appears under each.
                if (entry.TrackedDrivers != null)
                {
                    Log.WriteLine("");
                    Log.WriteLine("TrackedDrivers.Count: {0}", entry.TrackedDrivers.Count);
                    foreach (DriverTrackingEntry trackedDriver in entry.TrackedDrivers)
                    {
                        OutputDriverEntryToLog(trackedDriver);
                    }
                }

                // Closing tag matching the BEGIN line above.
                Log.WriteLine(String.Format("-- ProductTrackingEntry_{0:X} - END --", entry.GetHashCode()));
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Exception occured within OutputProductEntryToLog.");
            }
        }

        /// <summary>
        /// Writes one driver in the same tagged BEGIN/END format and with the same &lt;null&gt;
        /// fallbacks as the product writer, and catches its own exceptions.
        /// </summary>
        private static void OutputDriverEntryToLog(DriverTrackingEntry entry)
        {
            try
            {
                Log.WriteLine(String.Format("-- DriverTrackingEntry_{0:X} - BEGIN --", entry.GetHashCode()));
                Log.WriteLine("TrackingVersion:       {0}", entry.TrackingVersion.ToString());
                Log.WriteLine("ComponentGuid:         {0}", entry.ComponentGuid.ToString());
                Log.WriteLine("DriverStoreLocation:   {0}", entry.DriverStoreLocation ?? "<null>");
                Log.WriteLine("PublishedLocation:     {0}", entry.PublishedLocation ?? "<null>");
                // Only the count of linked products is written. Writing them in full would
                // recurse, because the product writer writes drivers and the links run both ways.
                Log.WriteLine("TrackedProducts.Count: {0}", entry.TrackedProducts.Count);

                // Parsed codes are written; the raw ProductCodeStrings, including any that failed
                // to parse, are not.
                if (entry.ProductCodes != null)
                {
                    Log.WriteLine("");
                    Log.WriteLine("ProductCodes.Count: {0}", entry.ProductCodes.Count);
                    foreach (Guid productCode in entry.ProductCodes)
                    {
                        Log.WriteLine("ProductCodes:       {0}", productCode.ToString());
                    }
                }

                Log.WriteLine("");
                Log.WriteLine("TrackingKey.TrackingVersion: {0}", entry.TrackingKey.TrackingVersion.ToString());
                // The view is written for drivers, so 32- and 64-bit copies of the same driver can
                // be told apart in the log.
                Log.WriteLine("TrackingKey.View:            {0}", entry.TrackingKey.View.ToString());
                Log.WriteLine("TrackingKey.Key:             {0}", entry.TrackingKey.FullKeyPath ?? "<null>");
                Log.WriteLine("TrackingKey.Name:            {0}", entry.TrackingKey.Name ?? "<null>");
                Log.WriteLine("TrackingKey.Value:           {0}", entry.TrackingKey.Value ?? "<null>");

                Log.WriteLine(String.Format("-- DriverTrackingEntry_{0:X} - END --", entry.GetHashCode()));
            }
            catch (Exception ex)
            {
                // A failure here is logged and returns to the caller, which goes on with the next
                // entry.
                Log.WriteException(ex, "Exception occured within OutputDriverEntryToLog.");
            }
        }
    }
}
