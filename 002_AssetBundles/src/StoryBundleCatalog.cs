/// <summary>
/// Holds fixed lookup tables for downloadable story content, which the static constructor fills
/// once. The tables map story keys to bundle folders, story numbers to anthology indices, story
/// keys to avatar-pack folders, and one small table maps codes to integers. Three offset methods
/// turn an anthology index and an offset into a story number. Each uses a hard-coded table of every
/// anthology's first story, and the methods differ only in how many anthologies they cover. A path
/// check recognises purchasing-view assets whichever separator the path uses. The class keeps no
/// instance state, and the first touch of any member runs the static constructor before it.
/// </summary>
public class StoryBundleCatalog
{
    /// <summary>
    /// Maps a code string to an integer, and the static constructor puts a single entry in it. The
    /// field is public and writable, so replacing or editing the dictionary changes it for every
    /// caller. Reading an unknown code with the indexer throws KeyNotFoundException, so use
    /// TryGetValue or ContainsKey to test a code that arrives from input. Keys use the default
    /// string comparer, so a match must agree exactly in case, spacing and punctuation.
    /// </summary>
    public static System.Collections.Generic.IDictionary<string, int> UnlockCodes;
    /// <summary>
    /// Maps a key made of "story" plus the story number, such as "story12", to the project folder
    /// that holds that story's bundle. The anthology folder in each value agrees with
    /// AnthologyByStory: "story12" sits under Anthology1, and AnthologyByStory[12] is 1. Story
    /// numbers have gaps (7 to 9, 19, 23, 24, 88 and 89 are absent, among others). A number built
    /// by the offset methods may therefore have no key here, and the indexer would throw for it.
    /// </summary>
    public static System.Collections.Generic.IDictionary<string, string> StoryBundlePaths;
    /// <summary>
    /// Keyed by the bare integer story number, where the two path tables use "story" plus the
    /// number. A caller holding "story12" must strip the prefix and parse the rest before looking
    /// up here. Anthologies differ in size: many hold three stories, some hold four, anthology 0
    /// holds 0 to 4 plus 90, and anthology 14 holds 75 and 76. No story maps to anthology 17, 19 or
    /// 21, which lines up with the -1 slots in the offset tables.
    /// </summary>
    public static System.Collections.Generic.IDictionary<int, int> AnthologyByStory;
    /// <summary>
    /// Only stories numbered 50 and up have an entry. Stories 0 to 48 and story 90 fall through, so
    /// call TryGetValue or ContainsKey here rather than the indexer. All stories of one anthology
    /// share one value: "story50" through "story53" each resolve to Anthology10/AvatarPacks. The
    /// value therefore names a folder per anthology, not per story.
    /// </summary>
    public static System.Collections.Generic.IDictionary<string, string> AvatarPackPaths;

    /// <summary>
    /// Reads the first story number of the given anthology from a table indexed by anthology index,
    /// then adds storyOffset. For example, anthology 11 gives 65, and offset 2 gives 67, which
    /// AnthologyByStory maps back to 11. The table covers anthologies 0 to 49, and an index outside
    /// that range throws IndexOutOfRangeException. The offset is not checked against the
    /// anthology's size: anthology 0 with offset 5 returns 5, which AnthologyByStory places in
    /// anthology 5.
    /// </summary>
    public static int ComputeOffsetIndex (int anthologyIndex, int storyOffset)
    {
        // Slots follow anthology index, not story order, so the values jump: index 5 holds 5,
        // index 11 holds 65 and index 12 holds 60. Slots 17, 19 and 21 hold -1, so for them the
        // method returns storyOffset minus 1, and offset 0 yields -1, which no dictionary here
        // contains. A new array is built on every call. The first 35 slots equal
        // ComputeBaseOffsetIndex's table and all 50 equal the start of
        // ComputeExtendedOffsetIndex's, so the three methods agree wherever their ranges overlap.
        int[] firstStories = new int[] { 0, 10, 20, 30, 40, 5, 15, 25, 35, 45, 50, 65, 60, 70, 75, 55, 80, -1, 85, -1, 95, -1, 100, 105, 110, 115, 120, 125, 135, 130, 140, 145, 150, 155, 160, 165, 170, 175, 180, 185, 190, 195, 200, 205, 210, 215, 220, 225, 230, 235 };
        // Plain int addition; with the index in range the largest base is 235, so only an extreme
        // offset could overflow. A negative offset is accepted and steps back below the
        // anthology's first story. For instance, anthology 1 with offset -1 gives 10 - 1 = 9,
        // which is not a story number in any table.
        return firstStories[anthologyIndex] + storyOffset;
    }
    /// <summary>
    /// The type has only static members, so an instance carries nothing. Constructing one just
    /// guarantees that the static constructor has run first.
    /// </summary>
    public StoryBundleCatalog() { }
    /// <summary>
    /// Returns true when the path contains the purchasing-view folder segment anywhere, after
    /// backslashes are turned into forward slashes. A null path throws NullReferenceException at
    /// Replace. String.Contains compares ordinally and with case, so a segment spelled
    /// "miscellaneous" in lower case does not match.
    /// </summary>
    public static bool IsPurchasingViewPath(string path)
    {
        // The segment has a slash on both sides, so it only matches a whole folder name inside the
        // path. "Assets/Miscellaneous/AssetBundlePurchasingView/Icon.png" matches. A path ending
        // at ".../AssetBundlePurchasingView" with no trailing slash does not, and neither does one
        // starting "Miscellaneous/" with no leading slash. Any segment added to this array is
        // checked by the loop below with no other change.
        string[] patterns = new string[] { "/Miscellaneous/AssetBundlePurchasingView/" };
        // Turns backslashes into forward slashes so that the pattern, written with forward
        // slashes, matches paths in either style.
        // "Assets\Miscellaneous\AssetBundlePurchasingView\a.prefab" therefore becomes a match.
        // Reassigning the parameter changes only the local reference; strings are immutable, so
        // the caller's string stays as it was.
        path = path.Replace(@"\", "/");
        // Tries each pattern in array order and returns at the first hit. With the single pattern
        // present, this is one Contains call.
        for (int i = 0; i < patterns.Length; i++)
        {
            // A substring test, not a prefix or suffix test, so the segment may sit at any depth
            // of the path.
            if (path.Contains(patterns[i]))
                return true;
        }
        // Reached only when no pattern matched, which includes an empty path.
        return false;
    }

    /// <summary>
    /// Runs once, before the first use of any static member or the first instance, and fills all
    /// four dictionaries. A duplicate key in any initializer makes Dictionary.Add throw
    /// ArgumentException. The runtime then wraps it in TypeInitializationException, and the class
    /// stays unusable for the rest of the process, so every new entry needs an unused key. When
    /// stories are added, StoryBundlePaths, AnthologyByStory and AvatarPackPaths must be kept in
    /// step by hand, because nothing here compares them.
    /// </summary>
    static StoryBundleCatalog()
    {
        // Holds one entry. The key is a literal string, compared as a whole by the dictionary;
        // nothing in this class parses or evaluates it.
        UnlockCodes = new System.Collections.Generic.Dictionary<string, int>(){
            { "20+5", 1 },
        };
        // Entries are grouped by anthology, and story 90 follows story 4 inside anthology 0, so
        // the order is neither numeric nor by anthology index. Dictionary enumeration order is not
        // specified, so code that needs ordered stories must sort the keys itself. Each value is a
        // folder under Assets/_AssetBundles. The story number appears twice in an entry, in the
        // key and as the final folder name, and the two must change together.
        StoryBundlePaths = new System.Collections.Generic.Dictionary<string, string>(){
            { "story0", "Assets/_AssetBundles/Anthologies/Anthology0/Stories/Story0"},
        { "story1", "Assets/_AssetBundles/Anthologies/Anthology0/Stories/Story1"},
        { "story2", "Assets/_AssetBundles/Anthologies/Anthology0/Stories/Story2"},
        { "story3", "Assets/_AssetBundles/Anthologies/Anthology0/Stories/Story3"},
        { "story4", "Assets/_AssetBundles/Anthologies/Anthology0/Stories/Story4"},
        { "story90", "Assets/_AssetBundles/Anthologies/Anthology0/Stories/Story90"},
        { "story5", "Assets/_AssetBundles/Anthologies/Anthology5/Stories/Story5"},
        { "story6", "Assets/_AssetBundles/Anthologies/Anthology5/Stories/Story6"},
        { "story10", "Assets/_AssetBundles/Anthologies/Anthology1/Stories/Story10"},
        { "story11", "Assets/_AssetBundles/Anthologies/Anthology1/Stories/Story11"},
        { "story12", "Assets/_AssetBundles/Anthologies/Anthology1/Stories/Story12"},
        { "story13", "Assets/_AssetBundles/Anthologies/Anthology1/Stories/Story13"},
        { "story14", "Assets/_AssetBundles/Anthologies/Anthology1/Stories/Story14"},
        { "story15", "Assets/_AssetBundles/Anthologies/Anthology6/Stories/Story15"},
        { "story16", "Assets/_AssetBundles/Anthologies/Anthology6/Stories/Story16"},
        { "story17", "Assets/_AssetBundles/Anthologies/Anthology6/Stories/Story17"},
        { "story18", "Assets/_AssetBundles/Anthologies/Anthology6/Stories/Story18"},
        { "story20", "Assets/_AssetBundles/Anthologies/Anthology2/Stories/Story20"},
        { "story21", "Assets/_AssetBundles/Anthologies/Anthology2/Stories/Story21"},
        { "story22", "Assets/_AssetBundles/Anthologies/Anthology2/Stories/Story22"},
        { "story25", "Assets/_AssetBundles/Anthologies/Anthology7/Stories/Story25"},
        { "story26", "Assets/_AssetBundles/Anthologies/Anthology7/Stories/Story26"},
        { "story27", "Assets/_AssetBundles/Anthologies/Anthology7/Stories/Story27"},
        { "story30", "Assets/_AssetBundles/Anthologies/Anthology3/Stories/Story30"},
        { "story31", "Assets/_AssetBundles/Anthologies/Anthology3/Stories/Story31"},
        { "story32", "Assets/_AssetBundles/Anthologies/Anthology3/Stories/Story32"},
        { "story35", "Assets/_AssetBundles/Anthologies/Anthology8/Stories/Story35"},
        { "story36", "Assets/_AssetBundles/Anthologies/Anthology8/Stories/Story36"},
        { "story37", "Assets/_AssetBundles/Anthologies/Anthology8/Stories/Story37"},
        { "story40", "Assets/_AssetBundles/Anthologies/Anthology4/Stories/Story40"},
        { "story41", "Assets/_AssetBundles/Anthologies/Anthology4/Stories/Story41"},
        { "story42", "Assets/_AssetBundles/Anthologies/Anthology4/Stories/Story42"},
        { "story43", "Assets/_AssetBundles/Anthologies/Anthology4/Stories/Story43"},
        { "story45", "Assets/_AssetBundles/Anthologies/Anthology9/Stories/Story45"},
        { "story46", "Assets/_AssetBundles/Anthologies/Anthology9/Stories/Story46"},
        { "story47", "Assets/_AssetBundles/Anthologies/Anthology9/Stories/Story47"},
        { "story48", "Assets/_AssetBundles/Anthologies/Anthology9/Stories/Story48"},
        { "story50", "Assets/_AssetBundles/Anthologies/Anthology10/Stories/Story50"},
        { "story51", "Assets/_AssetBundles/Anthologies/Anthology10/Stories/Story51"},
        { "story52", "Assets/_AssetBundles/Anthologies/Anthology10/Stories/Story52"},
        { "story53", "Assets/_AssetBundles/Anthologies/Anthology10/Stories/Story53"},
        { "story55", "Assets/_AssetBundles/Anthologies/Anthology15/Stories/Story55"},
        { "story56", "Assets/_AssetBundles/Anthologies/Anthology15/Stories/Story56"},
        { "story57", "Assets/_AssetBundles/Anthologies/Anthology15/Stories/Story57"},
        { "story60", "Assets/_AssetBundles/Anthologies/Anthology12/Stories/Story60"},
        { "story61", "Assets/_AssetBundles/Anthologies/Anthology12/Stories/Story61"},
        { "story62", "Assets/_AssetBundles/Anthologies/Anthology12/Stories/Story62"},
        { "story65", "Assets/_AssetBundles/Anthologies/Anthology11/Stories/Story65"},
        { "story66", "Assets/_AssetBundles/Anthologies/Anthology11/Stories/Story66"},
        { "story67", "Assets/_AssetBundles/Anthologies/Anthology11/Stories/Story67"},
        { "story70", "Assets/_AssetBundles/Anthologies/Anthology13/Stories/Story70"},
        { "story71", "Assets/_AssetBundles/Anthologies/Anthology13/Stories/Story71"},
        { "story72", "Assets/_AssetBundles/Anthologies/Anthology13/Stories/Story72"},
        { "story75", "Assets/_AssetBundles/Anthologies/Anthology14/Stories/Story75"},
        { "story76", "Assets/_AssetBundles/Anthologies/Anthology14/Stories/Story76"},
        { "story77", "Assets/_AssetBundles/Anthologies/Anthology14/Stories/Story77"},
        { "story80", "Assets/_AssetBundles/Anthologies/Anthology16/Stories/Story80"},
        { "story81", "Assets/_AssetBundles/Anthologies/Anthology16/Stories/Story81"},
        { "story82", "Assets/_AssetBundles/Anthologies/Anthology16/Stories/Story82"},
        { "story85", "Assets/_AssetBundles/Anthologies/Anthology18/Stories/Story85"},
        { "story86", "Assets/_AssetBundles/Anthologies/Anthology18/Stories/Story86"},
        { "story87", "Assets/_AssetBundles/Anthologies/Anthology18/Stories/Story87"},
        { "story95", "Assets/_AssetBundles/Anthologies/Anthology20/Stories/Story95"},
        { "story96", "Assets/_AssetBundles/Anthologies/Anthology20/Stories/Story96"},
        { "story97", "Assets/_AssetBundles/Anthologies/Anthology20/Stories/Story97"},
        { "story100", "Assets/_AssetBundles/Anthologies/Anthology22/Stories/Story100"},
        { "story101", "Assets/_AssetBundles/Anthologies/Anthology22/Stories/Story101"},
        { "story102", "Assets/_AssetBundles/Anthologies/Anthology22/Stories/Story102"},
        { "story105", "Assets/_AssetBundles/Anthologies/Anthology23/Stories/Story105"},
        { "story106", "Assets/_AssetBundles/Anthologies/Anthology23/Stories/Story106"},
        { "story107", "Assets/_AssetBundles/Anthologies/Anthology23/Stories/Story107"},
        { "story110", "Assets/_AssetBundles/Anthologies/Anthology24/Stories/Story110"},
        { "story111", "Assets/_AssetBundles/Anthologies/Anthology24/Stories/Story111"},
        { "story112", "Assets/_AssetBundles/Anthologies/Anthology24/Stories/Story112"},
        { "story115", "Assets/_AssetBundles/Anthologies/Anthology25/Stories/Story115"},
        { "story116", "Assets/_AssetBundles/Anthologies/Anthology25/Stories/Story116"},
        { "story117", "Assets/_AssetBundles/Anthologies/Anthology25/Stories/Story117"},
        { "story120", "Assets/_AssetBundles/Anthologies/Anthology26/Stories/Story120"},
        { "story121", "Assets/_AssetBundles/Anthologies/Anthology26/Stories/Story121"},
        { "story122", "Assets/_AssetBundles/Anthologies/Anthology26/Stories/Story122"},
        { "story125", "Assets/_AssetBundles/Anthologies/Anthology27/Stories/Story125"},
        { "story126", "Assets/_AssetBundles/Anthologies/Anthology27/Stories/Story126"},
        { "story127", "Assets/_AssetBundles/Anthologies/Anthology27/Stories/Story127"},
        { "story130", "Assets/_AssetBundles/Anthologies/Anthology29/Stories/Story130"},
        { "story131", "Assets/_AssetBundles/Anthologies/Anthology29/Stories/Story131"},
        { "story132", "Assets/_AssetBundles/Anthologies/Anthology29/Stories/Story132"},
        { "story135", "Assets/_AssetBundles/Anthologies/Anthology28/Stories/Story135"},
        { "story136", "Assets/_AssetBundles/Anthologies/Anthology28/Stories/Story136"},
        { "story137", "Assets/_AssetBundles/Anthologies/Anthology28/Stories/Story137"},
        { "story140", "Assets/_AssetBundles/Anthologies/Anthology30/Stories/Story140"},
        { "story141", "Assets/_AssetBundles/Anthologies/Anthology30/Stories/Story141"},
        { "story142", "Assets/_AssetBundles/Anthologies/Anthology30/Stories/Story142"},
        { "story145", "Assets/_AssetBundles/Anthologies/Anthology31/Stories/Story145"},
        { "story146", "Assets/_AssetBundles/Anthologies/Anthology31/Stories/Story146"},
        { "story147", "Assets/_AssetBundles/Anthologies/Anthology31/Stories/Story147"},
        { "story150", "Assets/_AssetBundles/Anthologies/Anthology32/Stories/Story150"},
        { "story151", "Assets/_AssetBundles/Anthologies/Anthology32/Stories/Story151"},
        { "story152", "Assets/_AssetBundles/Anthologies/Anthology32/Stories/Story152"},
        { "story155", "Assets/_AssetBundles/Anthologies/Anthology33/Stories/Story155"},
        { "story156", "Assets/_AssetBundles/Anthologies/Anthology33/Stories/Story156"},
        { "story157", "Assets/_AssetBundles/Anthologies/Anthology33/Stories/Story157"},
        { "story158", "Assets/_AssetBundles/Anthologies/Anthology33/Stories/Story158"},
        { "story160", "Assets/_AssetBundles/Anthologies/Anthology34/Stories/Story160"},
        { "story161", "Assets/_AssetBundles/Anthologies/Anthology34/Stories/Story161"},
        { "story162", "Assets/_AssetBundles/Anthologies/Anthology34/Stories/Story162"},
        { "story165", "Assets/_AssetBundles/Anthologies/Anthology35/Stories/Story165"},
        { "story166", "Assets/_AssetBundles/Anthologies/Anthology35/Stories/Story166"},
        { "story167", "Assets/_AssetBundles/Anthologies/Anthology35/Stories/Story167"},
        { "story170", "Assets/_AssetBundles/Anthologies/Anthology36/Stories/Story170"},
        { "story171", "Assets/_AssetBundles/Anthologies/Anthology36/Stories/Story171"},
        { "story172", "Assets/_AssetBundles/Anthologies/Anthology36/Stories/Story172"},
        { "story175", "Assets/_AssetBundles/Anthologies/Anthology37/Stories/Story175"},
        { "story176", "Assets/_AssetBundles/Anthologies/Anthology37/Stories/Story176"},
        { "story177", "Assets/_AssetBundles/Anthologies/Anthology37/Stories/Story177"},
        { "story180", "Assets/_AssetBundles/Anthologies/Anthology38/Stories/Story180"},
        { "story181", "Assets/_AssetBundles/Anthologies/Anthology38/Stories/Story181"},
        { "story182", "Assets/_AssetBundles/Anthologies/Anthology38/Stories/Story182"},
        { "story185", "Assets/_AssetBundles/Anthologies/Anthology39/Stories/Story185"},
        { "story186", "Assets/_AssetBundles/Anthologies/Anthology39/Stories/Story186"},
        { "story187", "Assets/_AssetBundles/Anthologies/Anthology39/Stories/Story187"},
        { "story190", "Assets/_AssetBundles/Anthologies/Anthology40/Stories/Story190"},
        { "story191", "Assets/_AssetBundles/Anthologies/Anthology40/Stories/Story191"},
        { "story192", "Assets/_AssetBundles/Anthologies/Anthology40/Stories/Story192"},
        { "story195", "Assets/_AssetBundles/Anthologies/Anthology41/Stories/Story195"},
        { "story196", "Assets/_AssetBundles/Anthologies/Anthology41/Stories/Story196"},
        { "story197", "Assets/_AssetBundles/Anthologies/Anthology41/Stories/Story197"},
        { "story200", "Assets/_AssetBundles/Anthologies/Anthology42/Stories/Story200"},
        { "story201", "Assets/_AssetBundles/Anthologies/Anthology42/Stories/Story201"},
        { "story202", "Assets/_AssetBundles/Anthologies/Anthology42/Stories/Story202"},
        { "story205", "Assets/_AssetBundles/Anthologies/Anthology43/Stories/Story205"},
        { "story206", "Assets/_AssetBundles/Anthologies/Anthology43/Stories/Story206"},
        { "story207", "Assets/_AssetBundles/Anthologies/Anthology43/Stories/Story207"},
        { "story210", "Assets/_AssetBundles/Anthologies/Anthology44/Stories/Story210"},
        { "story211", "Assets/_AssetBundles/Anthologies/Anthology44/Stories/Story211"},
        { "story212", "Assets/_AssetBundles/Anthologies/Anthology44/Stories/Story212"},
        { "story215", "Assets/_AssetBundles/Anthologies/Anthology45/Stories/Story215"},
        { "story216", "Assets/_AssetBundles/Anthologies/Anthology45/Stories/Story216"},
        { "story217", "Assets/_AssetBundles/Anthologies/Anthology45/Stories/Story217"},
        { "story220", "Assets/_AssetBundles/Anthologies/Anthology46/Stories/Story220"},
        { "story221", "Assets/_AssetBundles/Anthologies/Anthology46/Stories/Story221"},
        { "story222", "Assets/_AssetBundles/Anthologies/Anthology46/Stories/Story222"},
        { "story223", "Assets/_AssetBundles/Anthologies/Anthology46/Stories/Story223"},
        { "story225", "Assets/_AssetBundles/Anthologies/Anthology47/Stories/Story225"},
        { "story226", "Assets/_AssetBundles/Anthologies/Anthology47/Stories/Story226"},
        { "story227", "Assets/_AssetBundles/Anthologies/Anthology47/Stories/Story227"},
        { "story230", "Assets/_AssetBundles/Anthologies/Anthology48/Stories/Story230"},
        { "story231", "Assets/_AssetBundles/Anthologies/Anthology48/Stories/Story231"},
        { "story232", "Assets/_AssetBundles/Anthologies/Anthology48/Stories/Story232"},
        { "story235", "Assets/_AssetBundles/Anthologies/Anthology49/Stories/Story235"},
        { "story236", "Assets/_AssetBundles/Anthologies/Anthology49/Stories/Story236"},
        { "story237", "Assets/_AssetBundles/Anthologies/Anthology49/Stories/Story237"},
        { "story240", "Assets/_AssetBundles/Anthologies/Anthology50/Stories/Story240"},
        { "story241", "Assets/_AssetBundles/Anthologies/Anthology50/Stories/Story241"},
        { "story242", "Assets/_AssetBundles/Anthologies/Anthology50/Stories/Story242"},
        { "story245", "Assets/_AssetBundles/Anthologies/Anthology51/Stories/Story245"},
        { "story246", "Assets/_AssetBundles/Anthologies/Anthology51/Stories/Story246"},
        { "story247", "Assets/_AssetBundles/Anthologies/Anthology51/Stories/Story247"},
        { "story250", "Assets/_AssetBundles/Anthologies/Anthology52/Stories/Story250"},
        { "story251", "Assets/_AssetBundles/Anthologies/Anthology52/Stories/Story251"},
        { "story252", "Assets/_AssetBundles/Anthologies/Anthology52/Stories/Story252"},
        { "story255", "Assets/_AssetBundles/Anthologies/Anthology53/Stories/Story255"},
        { "story256", "Assets/_AssetBundles/Anthologies/Anthology53/Stories/Story256"},
        { "story257", "Assets/_AssetBundles/Anthologies/Anthology53/Stories/Story257"},
        { "story260", "Assets/_AssetBundles/Anthologies/Anthology54/Stories/Story260"},
        { "story261", "Assets/_AssetBundles/Anthologies/Anthology54/Stories/Story261"},
        { "story262", "Assets/_AssetBundles/Anthologies/Anthology54/Stories/Story262"},
        { "story265", "Assets/_AssetBundles/Anthologies/Anthology55/Stories/Story265"},
        { "story266", "Assets/_AssetBundles/Anthologies/Anthology55/Stories/Story266"},
        { "story267", "Assets/_AssetBundles/Anthologies/Anthology55/Stories/Story267"},
        { "story270", "Assets/_AssetBundles/Anthologies/Anthology56/Stories/Story270"},
        { "story271", "Assets/_AssetBundles/Anthologies/Anthology56/Stories/Story271"},
        { "story272", "Assets/_AssetBundles/Anthologies/Anthology56/Stories/Story272"},
        { "story275", "Assets/_AssetBundles/Anthologies/Anthology57/Stories/Story275"},
        { "story276", "Assets/_AssetBundles/Anthologies/Anthology57/Stories/Story276"},
        { "story277", "Assets/_AssetBundles/Anthologies/Anthology57/Stories/Story277"},
        { "story280", "Assets/_AssetBundles/Anthologies/Anthology58/Stories/Story280"},
        { "story281", "Assets/_AssetBundles/Anthologies/Anthology58/Stories/Story281"},
        { "story282", "Assets/_AssetBundles/Anthologies/Anthology58/Stories/Story282"},
        { "story285", "Assets/_AssetBundles/Anthologies/Anthology59/Stories/Story285"},
        { "story286", "Assets/_AssetBundles/Anthologies/Anthology59/Stories/Story286"},
        { "story287", "Assets/_AssetBundles/Anthologies/Anthology59/Stories/Story287"},
        { "story290", "Assets/_AssetBundles/Anthologies/Anthology60/Stories/Story290"},
        { "story291", "Assets/_AssetBundles/Anthologies/Anthology60/Stories/Story291"},
        { "story292", "Assets/_AssetBundles/Anthologies/Anthology60/Stories/Story292"},
        { "story295", "Assets/_AssetBundles/Anthologies/Anthology61/Stories/Story295"},
        { "story296", "Assets/_AssetBundles/Anthologies/Anthology61/Stories/Story296"},
        { "story297", "Assets/_AssetBundles/Anthologies/Anthology61/Stories/Story297"},
        { "story300", "Assets/_AssetBundles/Anthologies/Anthology62/Stories/Story300"},
        { "story301", "Assets/_AssetBundles/Anthologies/Anthology62/Stories/Story301"},
        { "story302", "Assets/_AssetBundles/Anthologies/Anthology62/Stories/Story302"},
        { "story305", "Assets/_AssetBundles/Anthologies/Anthology63/Stories/Story305"},
        { "story306", "Assets/_AssetBundles/Anthologies/Anthology63/Stories/Story306"},
        { "story307", "Assets/_AssetBundles/Anthologies/Anthology63/Stories/Story307"},
        { "story310", "Assets/_AssetBundles/Anthologies/Anthology64/Stories/Story310"},
        { "story311", "Assets/_AssetBundles/Anthologies/Anthology64/Stories/Story311"},
        { "story312", "Assets/_AssetBundles/Anthologies/Anthology64/Stories/Story312"},
        { "story315", "Assets/_AssetBundles/Anthologies/Anthology65/Stories/Story315"},
        { "story316", "Assets/_AssetBundles/Anthologies/Anthology65/Stories/Story316"},
        { "story317", "Assets/_AssetBundles/Anthologies/Anthology65/Stories/Story317"},
        { "story320", "Assets/_AssetBundles/Anthologies/Anthology66/Stories/Story320"},
        { "story321", "Assets/_AssetBundles/Anthologies/Anthology66/Stories/Story321"},
        { "story322", "Assets/_AssetBundles/Anthologies/Anthology66/Stories/Story322"},
        { "story325", "Assets/_AssetBundles/Anthologies/Anthology67/Stories/Story325"},
        { "story326", "Assets/_AssetBundles/Anthologies/Anthology67/Stories/Story326"},
        { "story327", "Assets/_AssetBundles/Anthologies/Anthology67/Stories/Story327"},
        { "story330", "Assets/_AssetBundles/Anthologies/Anthology68/Stories/Story330"},
        { "story331", "Assets/_AssetBundles/Anthologies/Anthology68/Stories/Story331"},
        { "story332", "Assets/_AssetBundles/Anthologies/Anthology68/Stories/Story332"},
        { "story335", "Assets/_AssetBundles/Anthologies/Anthology69/Stories/Story335"},
        { "story336", "Assets/_AssetBundles/Anthologies/Anthology69/Stories/Story336"},
        { "story337", "Assets/_AssetBundles/Anthologies/Anthology69/Stories/Story337"},
        { "story340", "Assets/_AssetBundles/Anthologies/Anthology70/Stories/Story340"},
        { "story341", "Assets/_AssetBundles/Anthologies/Anthology70/Stories/Story341"},
        { "story342", "Assets/_AssetBundles/Anthologies/Anthology70/Stories/Story342"},
        { "story345", "Assets/_AssetBundles/Anthologies/Anthology71/Stories/Story345"},
        { "story346", "Assets/_AssetBundles/Anthologies/Anthology71/Stories/Story346"},
        { "story347", "Assets/_AssetBundles/Anthologies/Anthology71/Stories/Story347"},};
        // Integer keys let a caller go straight from a number returned by the offset methods to
        // its anthology. For example, ComputeOffsetIndex(6, 2) returns 15 + 2 = 17, and this table
        // maps 17 back to 6. A number that is absent, such as 19, or any result from a -1 slot,
        // throws KeyNotFoundException under the indexer.
        AnthologyByStory = new System.Collections.Generic.Dictionary<int, int>(){
            { 0, 0 },
            { 1, 0 },
            { 2, 0 },
            { 3, 0 },
            { 4, 0 },
            { 90, 0 },
            { 5, 5 },
            { 6, 5 },
            { 10, 1 },
            { 11, 1 },
            { 12, 1 },
            { 13, 1 },
            { 14, 1 },
            { 15, 6 },
            { 16, 6 },
            { 17, 6 },
            { 18, 6 },
            { 20, 2 },
            { 21, 2 },
            { 22, 2 },
            { 25, 7 },
            { 26, 7 },
            { 27, 7 },
            { 30, 3 },
            { 31, 3 },
            { 32, 3 },
            { 35, 8 },
            { 36, 8 },
            { 37, 8 },
            { 40, 4 },
            { 41, 4 },
            { 42, 4 },
            { 43, 4 },
            { 45, 9 },
            { 46, 9 },
            { 47, 9 },
            { 48, 9 },
            { 50, 10 },
            { 51, 10 },
            { 52, 10 },
            { 53, 10 },
            { 55, 15 },
            { 56, 15 },
            { 57, 15 },
            { 60, 12 },
            { 61, 12 },
            { 62, 12 },
            { 65, 11 },
            { 66, 11 },
            { 67, 11 },
            { 70, 13 },
            { 71, 13 },
            { 72, 13 },
            { 75, 14 },
            { 76, 14 },
            { 80, 16 },
            { 81, 16 },
            { 82, 16 },
            { 85, 18 },
            { 86, 18 },
            { 87, 18 },
            { 95, 20 },
            { 96, 20 },
            { 97, 20 },
            { 100, 22 },
            { 101, 22 },
            { 102, 22 },
            { 105, 23 },
            { 106, 23 },
            { 107, 23 },
            { 110, 24 },
            { 111, 24 },
            { 112, 24 },
            { 115, 25 },
            { 116, 25 },
            { 117, 25 },
            { 120, 26 },
            { 121, 26 },
            { 122, 26 },
            { 125, 27 },
            { 126, 27 },
            { 127, 27 },
            { 130, 29 },
            { 131, 29 },
            { 132, 29 },
            { 135, 28 },
            { 136, 28 },
            { 137, 28 },
            { 140, 30 },
            { 141, 30 },
            { 142, 30 },
            { 145, 31 },
            { 146, 31 },
            { 147, 31 },
            { 150, 32 },
            { 151, 32 },
            { 152, 32 },
            { 155, 33 },
            { 156, 33 },
            { 157, 33 },
            { 158, 33 },
            { 160, 34 },
            { 161, 34 },
            { 162, 34 },
            { 165, 35 },
            { 166, 35 },
            { 167, 35 },
            { 170, 36 },
            { 171, 36 },
            { 172, 36 },
            { 175, 37 },
            { 176, 37 },
            { 177, 37 },
            { 180, 38 },
            { 181, 38 },
            { 182, 38 },
            { 185, 39 },
            { 186, 39 },
            { 187, 39 },
            { 190, 40 },
            { 191, 40 },
            { 192, 40 },
            { 195, 41 },
            { 196, 41 },
            { 197, 41 },
            { 200, 42 },
            { 201, 42 },
            { 202, 42 },
            { 205, 43 },
            { 206, 43 },
            { 207, 43 },
            { 210, 44 },
            { 211, 44 },
            { 212, 44 },
            { 215, 45 },
            { 216, 45 },
            { 217, 45 },
            { 220, 46 },
            { 221, 46 },
            { 222, 46 },
            { 223, 46 },
            { 225, 47 },
            { 226, 47 },
            { 227, 47 },
            { 230, 48 },
            { 231, 48 },
            { 232, 48 },
            { 235, 49 },
            { 236, 49 },
            { 237, 49 },
            { 240, 50 },
            { 241, 50 },
            { 242, 50 },
            { 245, 51 },
            { 246, 51 },
            { 247, 51 },
            { 250, 52 },
            { 251, 52 },
            { 252, 52 },
            { 255, 53 },
            { 256, 53 },
            { 257, 53 },
            { 260, 54 },
            { 261, 54 },
            { 262, 54 },
            { 265, 55 },
            { 266, 55 },
            { 267, 55 },
            { 270, 56 },
            { 271, 56 },
            { 272, 56 },
            { 275, 57 },
            { 276, 57 },
            { 277, 57 },
            { 280, 58 },
            { 281, 58 },
            { 282, 58 },
            { 285, 59 },
            { 286, 59 },
            { 287, 59 },
            { 290, 60 },
            { 291, 60 },
            { 292, 60 },
            { 295, 61 },
            { 296, 61 },
            { 297, 61 },
            { 300, 62 },
            { 301, 62 },
            { 302, 62 },
            { 305, 63 },
            { 306, 63 },
            { 307, 63 },
            { 310, 64 },
            { 311, 64 },
            { 312, 64 },
            { 315, 65 },
            { 316, 65 },
            { 317, 65 },
            { 320, 66 },
            { 321, 66 },
            { 322, 66 },
            { 325, 67 },
            { 326, 67 },
            { 327, 67 },
            { 330, 68 },
            { 331, 68 },
            { 332, 68 },
            { 335, 69 },
            { 336, 69 },
            { 337, 69 },
            { 340, 70 },
            { 341, 70 },
            { 342, 70 },
            { 345, 71 },
            { 346, 71 },
            { 347, 71 }
        };
        // Starts at story 50, because earlier stories have no avatar folder. Values are folder
        // paths with no trailing slash. They differ from StoryBundlePaths by ending at AvatarPacks
        // where those end at Stories/StoryN. The anthology folder in each value agrees with
        // AnthologyByStory: "story130" sits under Anthology29, and AnthologyByStory[130] is 29.
        AvatarPackPaths = new System.Collections.Generic.Dictionary<string, string>(){
            { "story50", "Assets/_AssetBundles/Anthologies/Anthology10/AvatarPacks"},
        { "story51", "Assets/_AssetBundles/Anthologies/Anthology10/AvatarPacks"},
        { "story52", "Assets/_AssetBundles/Anthologies/Anthology10/AvatarPacks"},
        { "story53", "Assets/_AssetBundles/Anthologies/Anthology10/AvatarPacks"},
        { "story55", "Assets/_AssetBundles/Anthologies/Anthology15/AvatarPacks"},
        { "story56", "Assets/_AssetBundles/Anthologies/Anthology15/AvatarPacks"},
        { "story57", "Assets/_AssetBundles/Anthologies/Anthology15/AvatarPacks"},
        { "story60", "Assets/_AssetBundles/Anthologies/Anthology12/AvatarPacks"},
        { "story61", "Assets/_AssetBundles/Anthologies/Anthology12/AvatarPacks"},
        { "story62", "Assets/_AssetBundles/Anthologies/Anthology12/AvatarPacks"},
        { "story65", "Assets/_AssetBundles/Anthologies/Anthology11/AvatarPacks"},
        { "story66", "Assets/_AssetBundles/Anthologies/Anthology11/AvatarPacks"},
        { "story67", "Assets/_AssetBundles/Anthologies/Anthology11/AvatarPacks"},
        { "story70", "Assets/_AssetBundles/Anthologies/Anthology13/AvatarPacks"},
        { "story71", "Assets/_AssetBundles/Anthologies/Anthology13/AvatarPacks"},
        { "story72", "Assets/_AssetBundles/Anthologies/Anthology13/AvatarPacks"},
        { "story75", "Assets/_AssetBundles/Anthologies/Anthology14/AvatarPacks"},
        { "story76", "Assets/_AssetBundles/Anthologies/Anthology14/AvatarPacks"},
        { "story80", "Assets/_AssetBundles/Anthologies/Anthology16/AvatarPacks"},
        { "story81", "Assets/_AssetBundles/Anthologies/Anthology16/AvatarPacks"},
        { "story82", "Assets/_AssetBundles/Anthologies/Anthology16/AvatarPacks"},
        { "story85", "Assets/_AssetBundles/Anthologies/Anthology18/AvatarPacks"},
        { "story86", "Assets/_AssetBundles/Anthologies/Anthology18/AvatarPacks"},
        { "story87", "Assets/_AssetBundles/Anthologies/Anthology18/AvatarPacks"},
        { "story95", "Assets/_AssetBundles/Anthologies/Anthology20/AvatarPacks"},
        { "story96", "Assets/_AssetBundles/Anthologies/Anthology20/AvatarPacks"},
        { "story97", "Assets/_AssetBundles/Anthologies/Anthology20/AvatarPacks"},
        { "story100", "Assets/_AssetBundles/Anthologies/Anthology22/AvatarPacks"},
        { "story101", "Assets/_AssetBundles/Anthologies/Anthology22/AvatarPacks"},
        { "story102", "Assets/_AssetBundles/Anthologies/Anthology22/AvatarPacks"},
        { "story105", "Assets/_AssetBundles/Anthologies/Anthology23/AvatarPacks"},
        { "story106", "Assets/_AssetBundles/Anthologies/Anthology23/AvatarPacks"},
        { "story107", "Assets/_AssetBundles/Anthologies/Anthology23/AvatarPacks"},
        { "story110", "Assets/_AssetBundles/Anthologies/Anthology24/AvatarPacks"},
        { "story111", "Assets/_AssetBundles/Anthologies/Anthology24/AvatarPacks"},
        { "story112", "Assets/_AssetBundles/Anthologies/Anthology24/AvatarPacks"},
        { "story115", "Assets/_AssetBundles/Anthologies/Anthology25/AvatarPacks"},
        { "story116", "Assets/_AssetBundles/Anthologies/Anthology25/AvatarPacks"},
        { "story117", "Assets/_AssetBundles/Anthologies/Anthology25/AvatarPacks"},
        { "story120", "Assets/_AssetBundles/Anthologies/Anthology26/AvatarPacks"},
        { "story121", "Assets/_AssetBundles/Anthologies/Anthology26/AvatarPacks"},
        { "story122", "Assets/_AssetBundles/Anthologies/Anthology26/AvatarPacks"},
        { "story125", "Assets/_AssetBundles/Anthologies/Anthology27/AvatarPacks"},
        { "story126", "Assets/_AssetBundles/Anthologies/Anthology27/AvatarPacks"},
        { "story127", "Assets/_AssetBundles/Anthologies/Anthology27/AvatarPacks"},
        { "story130", "Assets/_AssetBundles/Anthologies/Anthology29/AvatarPacks"},
        { "story131", "Assets/_AssetBundles/Anthologies/Anthology29/AvatarPacks"},
        { "story132", "Assets/_AssetBundles/Anthologies/Anthology29/AvatarPacks"},
        { "story135", "Assets/_AssetBundles/Anthologies/Anthology28/AvatarPacks"},
        { "story136", "Assets/_AssetBundles/Anthologies/Anthology28/AvatarPacks"},
        { "story137", "Assets/_AssetBundles/Anthologies/Anthology28/AvatarPacks"},
        { "story140", "Assets/_AssetBundles/Anthologies/Anthology30/AvatarPacks"},
        { "story141", "Assets/_AssetBundles/Anthologies/Anthology30/AvatarPacks"},
        { "story142", "Assets/_AssetBundles/Anthologies/Anthology30/AvatarPacks"},
        { "story145", "Assets/_AssetBundles/Anthologies/Anthology31/AvatarPacks"},
        { "story146", "Assets/_AssetBundles/Anthologies/Anthology31/AvatarPacks"},
        { "story147", "Assets/_AssetBundles/Anthologies/Anthology31/AvatarPacks"},
        { "story150", "Assets/_AssetBundles/Anthologies/Anthology32/AvatarPacks"},
        { "story151", "Assets/_AssetBundles/Anthologies/Anthology32/AvatarPacks"},
        { "story152", "Assets/_AssetBundles/Anthologies/Anthology32/AvatarPacks"},
        { "story155", "Assets/_AssetBundles/Anthologies/Anthology33/AvatarPacks"},
        { "story156", "Assets/_AssetBundles/Anthologies/Anthology33/AvatarPacks"},
        { "story157", "Assets/_AssetBundles/Anthologies/Anthology33/AvatarPacks"},
        { "story158", "Assets/_AssetBundles/Anthologies/Anthology33/AvatarPacks"},
        { "story160", "Assets/_AssetBundles/Anthologies/Anthology34/AvatarPacks"},
        { "story161", "Assets/_AssetBundles/Anthologies/Anthology34/AvatarPacks"},
        { "story162", "Assets/_AssetBundles/Anthologies/Anthology34/AvatarPacks"},
        { "story165", "Assets/_AssetBundles/Anthologies/Anthology35/AvatarPacks"},
        { "story166", "Assets/_AssetBundles/Anthologies/Anthology35/AvatarPacks"},
        { "story167", "Assets/_AssetBundles/Anthologies/Anthology35/AvatarPacks"},
        { "story170", "Assets/_AssetBundles/Anthologies/Anthology36/AvatarPacks"},
        { "story171", "Assets/_AssetBundles/Anthologies/Anthology36/AvatarPacks"},
        { "story172", "Assets/_AssetBundles/Anthologies/Anthology36/AvatarPacks"},
        { "story175", "Assets/_AssetBundles/Anthologies/Anthology37/AvatarPacks"},
        { "story176", "Assets/_AssetBundles/Anthologies/Anthology37/AvatarPacks"},
        { "story177", "Assets/_AssetBundles/Anthologies/Anthology37/AvatarPacks"},
        { "story180", "Assets/_AssetBundles/Anthologies/Anthology38/AvatarPacks"},
        { "story181", "Assets/_AssetBundles/Anthologies/Anthology38/AvatarPacks"},
        { "story182", "Assets/_AssetBundles/Anthologies/Anthology38/AvatarPacks"},
        { "story185", "Assets/_AssetBundles/Anthologies/Anthology39/AvatarPacks"},
        { "story186", "Assets/_AssetBundles/Anthologies/Anthology39/AvatarPacks"},
        { "story187", "Assets/_AssetBundles/Anthologies/Anthology39/AvatarPacks"},
        { "story190", "Assets/_AssetBundles/Anthologies/Anthology40/AvatarPacks"},
        { "story191", "Assets/_AssetBundles/Anthologies/Anthology40/AvatarPacks"},
        { "story192", "Assets/_AssetBundles/Anthologies/Anthology40/AvatarPacks"},
        { "story195", "Assets/_AssetBundles/Anthologies/Anthology41/AvatarPacks"},
        { "story196", "Assets/_AssetBundles/Anthologies/Anthology41/AvatarPacks"},
        { "story197", "Assets/_AssetBundles/Anthologies/Anthology41/AvatarPacks"},
        { "story200", "Assets/_AssetBundles/Anthologies/Anthology42/AvatarPacks"},
        { "story201", "Assets/_AssetBundles/Anthologies/Anthology42/AvatarPacks"},
        { "story202", "Assets/_AssetBundles/Anthologies/Anthology42/AvatarPacks"},
        { "story205", "Assets/_AssetBundles/Anthologies/Anthology43/AvatarPacks"},
        { "story206", "Assets/_AssetBundles/Anthologies/Anthology43/AvatarPacks"},
        { "story207", "Assets/_AssetBundles/Anthologies/Anthology43/AvatarPacks"},
        { "story210", "Assets/_AssetBundles/Anthologies/Anthology44/AvatarPacks"},
        { "story211", "Assets/_AssetBundles/Anthologies/Anthology44/AvatarPacks"},
        { "story212", "Assets/_AssetBundles/Anthologies/Anthology44/AvatarPacks"},
        { "story215", "Assets/_AssetBundles/Anthologies/Anthology45/AvatarPacks"},
        { "story216", "Assets/_AssetBundles/Anthologies/Anthology45/AvatarPacks"},
        { "story217", "Assets/_AssetBundles/Anthologies/Anthology45/AvatarPacks"},
        { "story220", "Assets/_AssetBundles/Anthologies/Anthology46/AvatarPacks"},
        { "story221", "Assets/_AssetBundles/Anthologies/Anthology46/AvatarPacks"},
        { "story222", "Assets/_AssetBundles/Anthologies/Anthology46/AvatarPacks"},
        { "story223", "Assets/_AssetBundles/Anthologies/Anthology46/AvatarPacks"},
        { "story225", "Assets/_AssetBundles/Anthologies/Anthology47/AvatarPacks"},
        { "story226", "Assets/_AssetBundles/Anthologies/Anthology47/AvatarPacks"},
        { "story227", "Assets/_AssetBundles/Anthologies/Anthology47/AvatarPacks"},
        { "story230", "Assets/_AssetBundles/Anthologies/Anthology48/AvatarPacks"},
        { "story231", "Assets/_AssetBundles/Anthologies/Anthology48/AvatarPacks"},
        { "story232", "Assets/_AssetBundles/Anthologies/Anthology48/AvatarPacks"},
        { "story235", "Assets/_AssetBundles/Anthologies/Anthology49/AvatarPacks"},
        { "story236", "Assets/_AssetBundles/Anthologies/Anthology49/AvatarPacks"},
        { "story237", "Assets/_AssetBundles/Anthologies/Anthology49/AvatarPacks"},
        { "story240", "Assets/_AssetBundles/Anthologies/Anthology50/AvatarPacks"},
        { "story241", "Assets/_AssetBundles/Anthologies/Anthology50/AvatarPacks"},
        { "story242", "Assets/_AssetBundles/Anthologies/Anthology50/AvatarPacks"},
        { "story245", "Assets/_AssetBundles/Anthologies/Anthology51/AvatarPacks"},
        { "story246", "Assets/_AssetBundles/Anthologies/Anthology51/AvatarPacks"},
        { "story247", "Assets/_AssetBundles/Anthologies/Anthology51/AvatarPacks"},
        { "story250", "Assets/_AssetBundles/Anthologies/Anthology52/AvatarPacks"},
        { "story251", "Assets/_AssetBundles/Anthologies/Anthology52/AvatarPacks"},
        { "story252", "Assets/_AssetBundles/Anthologies/Anthology52/AvatarPacks"},
        { "story255", "Assets/_AssetBundles/Anthologies/Anthology53/AvatarPacks"},
        { "story256", "Assets/_AssetBundles/Anthologies/Anthology53/AvatarPacks"},
        { "story257", "Assets/_AssetBundles/Anthologies/Anthology53/AvatarPacks"},
        { "story260", "Assets/_AssetBundles/Anthologies/Anthology54/AvatarPacks"},
        { "story261", "Assets/_AssetBundles/Anthologies/Anthology54/AvatarPacks"},
        { "story262", "Assets/_AssetBundles/Anthologies/Anthology54/AvatarPacks"},
        { "story265", "Assets/_AssetBundles/Anthologies/Anthology55/AvatarPacks"},
        { "story266", "Assets/_AssetBundles/Anthologies/Anthology55/AvatarPacks"},
        { "story267", "Assets/_AssetBundles/Anthologies/Anthology55/AvatarPacks"},
        { "story270", "Assets/_AssetBundles/Anthologies/Anthology56/AvatarPacks"},
        { "story271", "Assets/_AssetBundles/Anthologies/Anthology56/AvatarPacks"},
        { "story272", "Assets/_AssetBundles/Anthologies/Anthology56/AvatarPacks"},
        { "story275", "Assets/_AssetBundles/Anthologies/Anthology57/AvatarPacks"},
        { "story276", "Assets/_AssetBundles/Anthologies/Anthology57/AvatarPacks"},
        { "story277", "Assets/_AssetBundles/Anthologies/Anthology57/AvatarPacks"},
        { "story280", "Assets/_AssetBundles/Anthologies/Anthology58/AvatarPacks"},
        { "story281", "Assets/_AssetBundles/Anthologies/Anthology58/AvatarPacks"},
        { "story282", "Assets/_AssetBundles/Anthologies/Anthology58/AvatarPacks"},
        { "story285", "Assets/_AssetBundles/Anthologies/Anthology59/AvatarPacks"},
        { "story286", "Assets/_AssetBundles/Anthologies/Anthology59/AvatarPacks"},
        { "story287", "Assets/_AssetBundles/Anthologies/Anthology59/AvatarPacks"},
        { "story290", "Assets/_AssetBundles/Anthologies/Anthology60/AvatarPacks"},
        { "story291", "Assets/_AssetBundles/Anthologies/Anthology60/AvatarPacks"},
        { "story292", "Assets/_AssetBundles/Anthologies/Anthology60/AvatarPacks"},
        { "story295", "Assets/_AssetBundles/Anthologies/Anthology61/AvatarPacks"},
        { "story296", "Assets/_AssetBundles/Anthologies/Anthology61/AvatarPacks"},
        { "story297", "Assets/_AssetBundles/Anthologies/Anthology61/AvatarPacks"},
        { "story300", "Assets/_AssetBundles/Anthologies/Anthology62/AvatarPacks"},
        { "story301", "Assets/_AssetBundles/Anthologies/Anthology62/AvatarPacks"},
        { "story302", "Assets/_AssetBundles/Anthologies/Anthology62/AvatarPacks"},
        { "story305", "Assets/_AssetBundles/Anthologies/Anthology63/AvatarPacks"},
        { "story306", "Assets/_AssetBundles/Anthologies/Anthology63/AvatarPacks"},
        { "story307", "Assets/_AssetBundles/Anthologies/Anthology63/AvatarPacks"},
        { "story310", "Assets/_AssetBundles/Anthologies/Anthology64/AvatarPacks"},
        { "story311", "Assets/_AssetBundles/Anthologies/Anthology64/AvatarPacks"},
        { "story312", "Assets/_AssetBundles/Anthologies/Anthology64/AvatarPacks"},
        { "story315", "Assets/_AssetBundles/Anthologies/Anthology65/AvatarPacks"},
        { "story316", "Assets/_AssetBundles/Anthologies/Anthology65/AvatarPacks"},
        { "story317", "Assets/_AssetBundles/Anthologies/Anthology65/AvatarPacks"},
        { "story320", "Assets/_AssetBundles/Anthologies/Anthology66/AvatarPacks"},
        { "story321", "Assets/_AssetBundles/Anthologies/Anthology66/AvatarPacks"},
        { "story322", "Assets/_AssetBundles/Anthologies/Anthology66/AvatarPacks"},
        { "story325", "Assets/_AssetBundles/Anthologies/Anthology67/AvatarPacks"},
        { "story326", "Assets/_AssetBundles/Anthologies/Anthology67/AvatarPacks"},
        { "story327", "Assets/_AssetBundles/Anthologies/Anthology67/AvatarPacks"},
        { "story330", "Assets/_AssetBundles/Anthologies/Anthology68/AvatarPacks"},
        { "story331", "Assets/_AssetBundles/Anthologies/Anthology68/AvatarPacks"},
        { "story332", "Assets/_AssetBundles/Anthologies/Anthology68/AvatarPacks"},
        { "story335", "Assets/_AssetBundles/Anthologies/Anthology69/AvatarPacks"},
        { "story336", "Assets/_AssetBundles/Anthologies/Anthology69/AvatarPacks"},
        { "story337", "Assets/_AssetBundles/Anthologies/Anthology69/AvatarPacks"},
        { "story340", "Assets/_AssetBundles/Anthologies/Anthology70/AvatarPacks"},
        { "story341", "Assets/_AssetBundles/Anthologies/Anthology70/AvatarPacks"},
        { "story342", "Assets/_AssetBundles/Anthologies/Anthology70/AvatarPacks"},
        { "story345", "Assets/_AssetBundles/Anthologies/Anthology71/AvatarPacks"},
        { "story346", "Assets/_AssetBundles/Anthologies/Anthology71/AvatarPacks"},
        { "story347", "Assets/_AssetBundles/Anthologies/Anthology71/AvatarPacks"},};
    }
    /// <summary>
    /// Same lookup and addition as ComputeOffsetIndex, over a 72-slot table, so anthology indices 0
    /// to 71 are accepted. Index 72 or more, or any negative index, throws
    /// IndexOutOfRangeException. For example, anthology 60 with offset 1 gives 290 + 1 = 291, which
    /// AnthologyByStory maps back to 60.
    /// </summary>
    public static int ComputeExtendedOffsetIndex(int anthologyIndex, int storyOffset)
    {
        // Slots 0 to 49 repeat ComputeOffsetIndex's table exactly. Slots 50 to 71 continue in
        // steps of 5 from 240 to 345, matching the highest anthologies in the dictionaries. A
        // further anthology needs a slot at its own index here, or calls with that index throw.
        int[] firstStories = new int[] { 0, 10, 20, 30, 40, 5, 15, 25, 35, 45, 50, 65, 60, 70, 75, 55, 80, -1, 85, -1, 95, -1, 100, 105, 110, 115, 120, 125, 135, 130, 140, 145, 150, 155, 160, 165, 170, 175, 180, 185, 190, 195, 200, 205, 210, 215, 220, 225, 230, 235, 240, 245, 250, 255, 260, 265, 270, 275, 280, 285, 290, 295, 300, 305, 310, 315, 320, 325, 330, 335, 340, 345 };
        // The result is not checked against the dictionaries; anthology 71 with offset 3 gives 345
        // + 3 = 348, which has no entry in any of them.
        return firstStories[anthologyIndex] + storyOffset;
    }

    /// <summary>
    /// Same computation over a 35-slot table covering anthologies 0 to 34, the smallest of the
    /// three. Anthology 35, which ComputeOffsetIndex maps to 165, throws IndexOutOfRangeException
    /// here. For indices 0 to 34 it returns the same value as the other two methods, given the same
    /// offset.
    /// </summary>
    public static int ComputeBaseOffsetIndex(int anthologyIndex, int storyOffset)
    {
        // Equal to the first 35 slots of the other two tables. That includes the -1 slots at 17,
        // 19 and 21 and the swapped pairs, such as 135 at index 28 and 130 at index 29.
        int[] firstStories = new int[] { 0, 10, 20, 30, 40, 5, 15, 25, 35, 45, 50, 65, 60, 70, 75, 55, 80, -1, 85, -1, 95, -1, 100, 105, 110, 115, 120, 125, 135, 130, 140, 145, 150, 155, 160 };
        // Anthology 28 with offset 2 gives 135 + 2 = 137, which AnthologyByStory maps back to 28.
        // Anthology 29 with offset 0 gives 130.
        return firstStories[anthologyIndex] + storyOffset;
    }
}
