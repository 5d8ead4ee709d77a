/*
 * Assigns every registered split test to a group. Tests are registered by type before Initialize,
 * which creates instances, validates them and fetches remote distributions for all identifiers in
 * one call. For each test, a remote forced variant wins; otherwise a group saved in storage is
 * reused; otherwise a weighted random roll uses remote weights or a default distribution. The
 * chosen group name is then saved under the test's StorageKey, and events report first rolls,
 * forced groups and each completed initialization. GetSplitTest and WasAdded throw until
 * Initialize completes, and AddSplitTest throws after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SplitTesting.Extensions;
using Toggling.Experiments;

namespace SplitTesting
{
    public class SplitTestingService : ISplitTestingService
    {
        readonly IVariantStorage _storage;
        readonly IRemoteExperimentsProvider<IExperimentVariantsData> _distributionService;
        readonly IRandom _random;

        /// <summary>
        /// Types registered by AddSplitTest; they are instantiated only inside Initialize.
        /// </summary>
        readonly List<Type> _splitTestTypes = new List<Type>();
        /// <summary>
        /// Instances built by Initialize in registration order; GetSplitTest and WasAdded search
        /// this list by type.
        /// </summary>
        readonly List<ISplitTest> _splitTests = new List<ISplitTest>();
        /// <summary>
        /// Set only as the last step of Initialize, so a throw during validation or group selection
        /// leaves it false.
        /// </summary>
        bool _isInitialized;

        public SplitTestingService(IVariantStorage storage, IRemoteExperimentsProvider<IExperimentVariantsData> distributionService, IRandom random)
        {
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
            _distributionService = distributionService ?? throw new ArgumentNullException(nameof(distributionService));
            _random = random ?? throw new ArgumentNullException(nameof(random));
        }

        /// <summary>
        /// Raised when a test had no stored group and its group was rolled randomly.
        /// </summary>
        public event Action<ISplitTest> SplitTestRolledFirstTime;
        /// <summary>
        /// Raised when a remote forced variant decided the group.
        /// </summary>
        public event Action<ISplitTest> SplitTestFinished;
        /// <summary>
        /// Raised for each test after its group is saved, whichever path chose the group.
        /// </summary>
        public event Action<ISplitTest> SplitTestInitialized;

        public void AddSplitTest<T>() where T : class, ISplitTest, new()
        {
            // Registration must come first because Initialize is the only place types are turned
            // into instances.
            if (_isInitialized) throw new InvalidOperationException("Tests should be added before initialization");

            // Validates the nested Groups class at registration, before any instance exists;
            // registering the same type twice produces two instances later, and GetSplitTest
            // returns the first.
            CheckIfGroupsDeclaredForType(typeof(T));

            _splitTestTypes.Add(typeof(T));
        }

        /// <summary>
        /// The test type must declare a nested class named Groups, and each public static field in
        /// it must hold a SplitTestGroup whose GroupName equals the field name: field Enabled must
        /// hold GroupName "Enabled". A Groups class without such fields passes.
        /// </summary>
        void CheckIfGroupsDeclaredForType(Type test)
        {
            var types = test.GetNestedType("Groups");
            if (types == null) throw new Exception($"Test {test.Name} doesn't contain Groups nested type");

            var fieldInfos = types.GetFields(BindingFlags.Public | BindingFlags.Static);
            foreach (var fieldInfo in fieldInfos)
            {
                if (!(fieldInfo.GetValue(null) is SplitTestGroup)) throw new Exception($@"{test.Name} Groups field {fieldInfo.Name} is not {nameof(SplitTestGroup)}");
                if (fieldInfo.Name != ((SplitTestGroup) fieldInfo.GetValue(null)).GroupName) throw new Exception($@"{test.Name} Groups field's name {fieldInfo.Name} is not equal to GroupName property of {nameof(SplitTestGroup)} class");
            }
        }

        public T GetSplitTest<T>() where T : class, ISplitTest, new()
        {
            EnsureInitialized();
            try
            {
                // First throws InvalidOperationException when no instance of T was registered; it
                // is rethrown as ArgumentException naming the type.
                return _splitTests.OfType<T>().First();
            }
            catch (InvalidOperationException)
            {
                throw new ArgumentException($"Tests is not contains {typeof(T)}!");
            }
        }

        public bool WasAdded<T>() where T : class, ISplitTest, new()
        {
            EnsureInitialized();
            // OfType also matches registered subclasses of T.
            return _splitTests.OfType<T>().Any();
        }

        /// <summary>
        /// Needs no initialization: it creates a separate T only to read its StorageKey, then asks
        /// storage whether any group was ever saved under that key.
        /// </summary>
        public bool WasRolled<T>() where T : class, ISplitTest, new()
        {
            var test = new T();
            return _storage.ValueExists(test.StorageKey);
        }

        public void Initialize()
        {
            // Initialize runs once; a second call throws.
            if (_isInitialized) throw new InvalidOperationException("Already initialized");

            foreach (var splitTestsType in _splitTestTypes)
            {
                // Activator relies on the public parameterless constructor that the new()
                // constraint in AddSplitTest guarantees.
                var test = (ISplitTest)Activator.CreateInstance(splitTestsType);
                CheckIfAllDeclaredGroupsExistInTestGroupsProperty(test);
                CheckIfIdentifiersContainOnlyProperChars(test);
                // A test joins the list only after both checks pass, so the first invalid test
                // aborts Initialize.
                _splitTests.Add(test);
            }

            // One remote request covers every identifier; ToArray materializes the result because
            // each test searches it more than once.
            var distributions = _distributionService.GetDistributions(_splitTests.Select(t => t.Identifier).ToArray()).ToArray();

            foreach (var test in _splitTests)
                InitializeSplitTest(distributions, test);

            _isInitialized = true;
        }

        void EnsureInitialized()
        {
            if (!_isInitialized) throw new InvalidOperationException($"{nameof(SplitTestingService)} is not initialized");
        }

        void CheckIfIdentifiersContainOnlyProperChars(ISplitTest test)
        {
            // Each string may contain only letters a–z in either case, digits, underscore, slash
            // and backslash; the first failing property throws.
            if (!test.Identifier.ContainsOnlyAllowedCharacters()) Throw(nameof(test.Identifier), test.Identifier);
            if (!test.StorageKey.ContainsOnlyAllowedCharacters()) Throw(nameof(test.StorageKey), test.StorageKey);
            if (!test.PaymentParametersIdentifier.ContainsOnlyAllowedCharacters()) Throw(nameof(test.PaymentParametersIdentifier), test.PaymentParametersIdentifier);
        }

        /// <summary>
        /// Every field of Groups must appear in the instance's TestGroups. Contains ends in the
        /// overridden Equals, which compares references, so TestGroups must hold those same static
        /// instances and not new groups with equal names. Extra TestGroups entries that Groups does
        /// not declare are allowed.
        /// </summary>
        void CheckIfAllDeclaredGroupsExistInTestGroupsProperty(ISplitTest splitTest)
        {
            // AddSplitTest already rejected types without Groups, so GetNestedType returns a class
            // here.
            var types = splitTest.GetType().GetNestedType("Groups");
            var fieldInfos = types.GetFields(BindingFlags.Public | BindingFlags.Static);

            if (!fieldInfos.All(info => splitTest.TestGroups.Contains(info.GetValue(null))))
                throw new Exception($"{splitTest.GetType().Name} TestGroups doesn't contain all declared groups");
        }

        /// <summary>
        /// Chooses the group in order of precedence: forced variant, then stored name, then random
        /// roll. It then calls Init, raises events and always writes the group name back to
        /// storage.
        /// </summary>
        void InitializeSplitTest(IExperimentDistributionData<IExperimentVariantsData>[] distributions, ISplitTest splitTest)
        {
            SplitTestGroup group;
            var isFinishedEvent = false;
            var isFirstRollEvent = false;
            // A forced variant overrides any stored group and is not reported as a first roll.
            if (TryGetForcedGroup(splitTest, distributions, out var forcedGroup))
            {
                group = forcedGroup;
                isFinishedEvent = true;
            }
            else
            {
                // A stored name that matches no entry in TestGroups yields null, and the Contains
                // check below rejects null.
                if (_storage.ValueExists(splitTest.StorageKey))
                    group = splitTest.TestGroups.FirstOrDefault(x => x.GroupName == _storage.Load(splitTest.StorageKey));
                else
                {
                    var distribution = GetDistributionFor(splitTest, distributions);
                    // Falls back to defaults when the remote entry is missing, has no
                    // VariantModels, or none of its names match a group.
                    if (!distribution.Any())
                        distribution = GetDefaultDistribution(splitTest);

                    // The croupier receives the weights and the random source, and GetRandomGroup
                    // then supplies the group list.
                    group = GetRandomGroup(splitTest, new EngagedCroupier<SplitTestGroup>(distribution, _random));
                    isFirstRollEvent = true;
                }
            }

            // Guards the single Init call against any group outside TestGroups, whether it came
            // from storage, the roll or a null lookup.
            if (!splitTest.TestGroups.Contains(group))
                throw new Exception($"Attempt to initialize test {splitTest.GetType().Name} with group {group?.GroupName} which doesn't exist in TestGroups array");

            splitTest.Init(group);

            // Events fire after Init, so handlers see CurrentGroup already set.
            if (isFirstRollEvent) SplitTestRolledFirstTime?.Invoke(splitTest);

            if (isFinishedEvent) SplitTestFinished?.Invoke(splitTest);

            // Saving on every path means a forced group stays stored, so once the remote force is
            // removed, later runs reuse that group instead of rolling again.
            _storage.Save(splitTest.StorageKey, splitTest.CurrentGroup.GroupName);
            SplitTestInitialized?.Invoke(splitTest);
        }

        /// <summary>
        /// Uses the test's own weights when it implements IDefaultDistribution; otherwise each
        /// group gets weight 1, giving Enabled 1 and Disabled 1 for a two-group test.
        /// </summary>
        static IDictionary<SplitTestGroup, int> GetDefaultDistribution(ISplitTest splitTest)
        {
            if (splitTest is IDefaultDistribution x)
            {
                return x.DefaultDistribution;
            }

            return splitTest.TestGroups.ToDictionary(group => group, group => 1);
        }

        /// <summary>
        /// Finds the remote entry by Identifier and succeeds only when its ForcedVariantName is not
        /// blank and equals some group's name exactly, because string == is ordinal and
        /// case-sensitive.
        /// </summary>
        bool TryGetForcedGroup(ISplitTest splitTest, IEnumerable<IExperimentDistributionData<IExperimentVariantsData>> distributions, out SplitTestGroup splitTestGroup)
        {
            splitTestGroup = null;
            var distribution = distributions.FirstOrDefault(x => x.Name == splitTest.Identifier);
            if (!string.IsNullOrWhiteSpace(distribution?.ForcedVariantName)
                && splitTest.TestGroups.Any(x => x.GroupName == distribution?.ForcedVariantName))
            {
                splitTestGroup = splitTest.TestGroups.First(x => x.GroupName == distribution?.ForcedVariantName);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps remote variants to groups by exact name and drops unknown names: variants Enabled
        /// 30, Disabled 70 and Legacy 10 give Enabled→30 and Disabled→70. An unknown identifier
        /// gives an empty dictionary, and two variants with the same matching name make Add throw.
        /// </summary>
        IDictionary<SplitTestGroup, int> GetDistributionFor(ISplitTest splitTest, IEnumerable<IExperimentDistributionData<IExperimentVariantsData>> distributions)
        {
            var distribution = distributions.FirstOrDefault(x => x.Name == splitTest.Identifier);

            var dictionary = new Dictionary<SplitTestGroup, int>();
            if (!string.IsNullOrWhiteSpace(distribution?.ForcedVariantName)
                && splitTest.TestGroups.Any(x => x.GroupName == distribution?.ForcedVariantName))
            {
                var group = splitTest.TestGroups.First(x => x.GroupName == distribution?.ForcedVariantName);
                dictionary.Add(group, 100);
            }
            else
            {
                if (distribution?.VariantModels != null)
                    foreach (var variantModel in distribution.VariantModels)
                        if (splitTest.TestGroups.Any(x => x.GroupName == variantModel.Name))
                        {
                            dictionary.Add(splitTest.TestGroups.First(x => x.GroupName == variantModel.Name), variantModel.Weight);
                        }
            }

            return dictionary;
        }

        /// <summary>
        /// RollTheDice receives only the group list, because the weights were already passed to the
        /// croupier's constructor.
        /// </summary>
        SplitTestGroup GetRandomGroup(ISplitTest splitTest, ICroupier<SplitTestGroup> croupier)
            => croupier.RollTheDice(splitTest.TestGroups.ToList());

        /// <summary>
        /// Converts a failed character check into an exception that names the property and its
        /// value.
        /// </summary>
        internal static void Throw(string propertyName, string value)
        {
            throw new Exception($"Test {propertyName} {value} contains bad characters, book a discussion please");
        }
    }
}
