/// <summary>
/// Declares one public string constant per key, and each value is exactly its own identifier, so
/// code that needs a key can name it through the compiler instead of typing the literal. There are
/// no methods, no mutable state and no required call order; every member is a const, which C#
/// treats as implicitly static and copies into each referencing site at compile time. Because value
/// and name match, a key read from data can be compared with a constant by plain string equality,
/// and a constant's value also gives back its own name. Keys sharing a purpose share an uppercase
/// prefix, and ordered series carry a numeric suffix such as _01.
/// </summary>
public class Strings
{
	/// <summary>
	/// The value must stay equal to the identifier character for character; a rename that edits
	/// only one side leaves name and value disagreeing, and the compiler checks neither against the
	/// other. Because const values are baked into callers at build time, editing a value here
	/// reaches another assembly only once that assembly is rebuilt.
	/// </summary>
	public const string T_ADS_CONTINUE = "T_ADS_CONTINUE";
	/// <summary>
	/// The unsuffixed key is an entry of its own, not the head of the numbered series below it;
	/// nothing links T_ADVENTURE_BOOK to T_ADVENTURE_BOOK_01, so each has to be referenced by
	/// itself.
	/// </summary>
	public const string T_ADVENTURE_BOOK = "T_ADVENTURE_BOOK";
	/// <summary>
	/// Numbered entries pad the index to two digits and start at 01, with no _00, so a zero-based
	/// position p corresponds to suffix p + 1; for example p = 2 gives T_ADVENTURE_BOOK_03, and
	/// this series stops at _05.
	/// </summary>
	public const string T_ADVENTURE_BOOK_01 = "T_ADVENTURE_BOOK_01";
	public const string T_ADVENTURE_BOOK_02 = "T_ADVENTURE_BOOK_02";
	public const string T_ADVENTURE_BOOK_03 = "T_ADVENTURE_BOOK_03";
	public const string T_ADVENTURE_BOOK_04 = "T_ADVENTURE_BOOK_04";
	public const string T_ADVENTURE_BOOK_05 = "T_ADVENTURE_BOOK_05";
	/// <summary>
	/// The _NEW entry follows the numbered ones because, in ordinal comparison, 'N' comes after
	/// every digit.
	/// </summary>
	public const string T_ADVENTURE_BOOK_NEW = "T_ADVENTURE_BOOK_NEW";
	/// <summary>
	/// Four CHEST_START entries, _01 to _04; a fifth would have to be added here as _05 with its
	/// value spelled to match.
	/// </summary>
	public const string T_ADVENTURE_CHEST_START_01 = "T_ADVENTURE_CHEST_START_01";
	public const string T_ADVENTURE_CHEST_START_02 = "T_ADVENTURE_CHEST_START_02";
	public const string T_ADVENTURE_CHEST_START_03 = "T_ADVENTURE_CHEST_START_03";
	public const string T_ADVENTURE_CHEST_START_04 = "T_ADVENTURE_CHEST_START_04";
	/// <summary>
	/// The END series also runs _01 to _04, the same length as CHEST_START, but the two are
	/// separate keys and share no value.
	/// </summary>
	public const string T_ADVENTURE_END_01 = "T_ADVENTURE_END_01";
	public const string T_ADVENTURE_END_02 = "T_ADVENTURE_END_02";
	public const string T_ADVENTURE_END_03 = "T_ADVENTURE_END_03";
	public const string T_ADVENTURE_END_04 = "T_ADVENTURE_END_04";
	/// <summary>
	/// ENTERTAIN_SANTA runs _01 to _04.
	/// </summary>
	public const string T_ADVENTURE_ENTERTAIN_SANTA_01 = "T_ADVENTURE_ENTERTAIN_SANTA_01";
	public const string T_ADVENTURE_ENTERTAIN_SANTA_02 = "T_ADVENTURE_ENTERTAIN_SANTA_02";
	public const string T_ADVENTURE_ENTERTAIN_SANTA_03 = "T_ADVENTURE_ENTERTAIN_SANTA_03";
	public const string T_ADVENTURE_ENTERTAIN_SANTA_04 = "T_ADVENTURE_ENTERTAIN_SANTA_04";
	/// <summary>
	/// FIND_SCARECROW is a six-entry series, _01 to _06.
	/// </summary>
	public const string T_ADVENTURE_FIND_SCARECROW_01 = "T_ADVENTURE_FIND_SCARECROW_01";
	public const string T_ADVENTURE_FIND_SCARECROW_02 = "T_ADVENTURE_FIND_SCARECROW_02";
	public const string T_ADVENTURE_FIND_SCARECROW_03 = "T_ADVENTURE_FIND_SCARECROW_03";
	public const string T_ADVENTURE_FIND_SCARECROW_04 = "T_ADVENTURE_FIND_SCARECROW_04";
	public const string T_ADVENTURE_FIND_SCARECROW_05 = "T_ADVENTURE_FIND_SCARECROW_05";
	public const string T_ADVENTURE_FIND_SCARECROW_06 = "T_ADVENTURE_FIND_SCARECROW_06";
	/// <summary>
	/// FIND_TRAIN is the longest series in this group, _01 to _10, and it shows why the padding
	/// matters: "10" follows "09" in ordinal order, whereas unpadded "10" would fall between "1"
	/// and "2".
	/// </summary>
	public const string T_ADVENTURE_FIND_TRAIN_01 = "T_ADVENTURE_FIND_TRAIN_01";
	public const string T_ADVENTURE_FIND_TRAIN_02 = "T_ADVENTURE_FIND_TRAIN_02";
	public const string T_ADVENTURE_FIND_TRAIN_03 = "T_ADVENTURE_FIND_TRAIN_03";
	public const string T_ADVENTURE_FIND_TRAIN_04 = "T_ADVENTURE_FIND_TRAIN_04";
	public const string T_ADVENTURE_FIND_TRAIN_05 = "T_ADVENTURE_FIND_TRAIN_05";
	public const string T_ADVENTURE_FIND_TRAIN_06 = "T_ADVENTURE_FIND_TRAIN_06";
	public const string T_ADVENTURE_FIND_TRAIN_07 = "T_ADVENTURE_FIND_TRAIN_07";
	public const string T_ADVENTURE_FIND_TRAIN_08 = "T_ADVENTURE_FIND_TRAIN_08";
	public const string T_ADVENTURE_FIND_TRAIN_09 = "T_ADVENTURE_FIND_TRAIN_09";
	public const string T_ADVENTURE_FIND_TRAIN_10 = "T_ADVENTURE_FIND_TRAIN_10";
	/// <summary>
	/// FIND_TRIBE runs _01 to _05.
	/// </summary>
	public const string T_ADVENTURE_FIND_TRIBE_01 = "T_ADVENTURE_FIND_TRIBE_01";
	public const string T_ADVENTURE_FIND_TRIBE_02 = "T_ADVENTURE_FIND_TRIBE_02";
	public const string T_ADVENTURE_FIND_TRIBE_03 = "T_ADVENTURE_FIND_TRIBE_03";
	public const string T_ADVENTURE_FIND_TRIBE_04 = "T_ADVENTURE_FIND_TRIBE_04";
	public const string T_ADVENTURE_FIND_TRIBE_05 = "T_ADVENTURE_FIND_TRIBE_05";
	/// <summary>
	/// FOUNTAIN runs _01 to _05.
	/// </summary>
	public const string T_ADVENTURE_FOUNTAIN_01 = "T_ADVENTURE_FOUNTAIN_01";
	public const string T_ADVENTURE_FOUNTAIN_02 = "T_ADVENTURE_FOUNTAIN_02";
	public const string T_ADVENTURE_FOUNTAIN_03 = "T_ADVENTURE_FOUNTAIN_03";
	public const string T_ADVENTURE_FOUNTAIN_04 = "T_ADVENTURE_FOUNTAIN_04";
	public const string T_ADVENTURE_FOUNTAIN_05 = "T_ADVENTURE_FOUNTAIN_05";
	/// <summary>
	/// GHOST_HUNT (_01 to _05) sorts before GHOST_STAKE (_01 to _04) only because 'H' precedes 'S';
	/// the two series are independent.
	/// </summary>
	public const string T_ADVENTURE_GHOST_HUNT_01 = "T_ADVENTURE_GHOST_HUNT_01";
	public const string T_ADVENTURE_GHOST_HUNT_02 = "T_ADVENTURE_GHOST_HUNT_02";
	public const string T_ADVENTURE_GHOST_HUNT_03 = "T_ADVENTURE_GHOST_HUNT_03";
	public const string T_ADVENTURE_GHOST_HUNT_04 = "T_ADVENTURE_GHOST_HUNT_04";
	public const string T_ADVENTURE_GHOST_HUNT_05 = "T_ADVENTURE_GHOST_HUNT_05";
	public const string T_ADVENTURE_GHOST_STAKE_01 = "T_ADVENTURE_GHOST_STAKE_01";
	public const string T_ADVENTURE_GHOST_STAKE_02 = "T_ADVENTURE_GHOST_STAKE_02";
	public const string T_ADVENTURE_GHOST_STAKE_03 = "T_ADVENTURE_GHOST_STAKE_03";
	public const string T_ADVENTURE_GHOST_STAKE_04 = "T_ADVENTURE_GHOST_STAKE_04";
	/// <summary>
	/// HOUSE runs _01 to _04.
	/// </summary>
	public const string T_ADVENTURE_HOUSE_01 = "T_ADVENTURE_HOUSE_01";
	public const string T_ADVENTURE_HOUSE_02 = "T_ADVENTURE_HOUSE_02";
	public const string T_ADVENTURE_HOUSE_03 = "T_ADVENTURE_HOUSE_03";
	public const string T_ADVENTURE_HOUSE_04 = "T_ADVENTURE_HOUSE_04";
	/// <summary>
	/// An unnumbered key placed between two numbered series purely by spelling; it is written
	/// LEVEL_UP with an underscore, unlike the LEVELUP keys elsewhere in the class, so the two
	/// forms are separate strings.
	/// </summary>
	public const string T_ADVENTURE_LEVEL_UP = "T_ADVENTURE_LEVEL_UP";
	/// <summary>
	/// PAINT_SCARECROW has three entries, _01 to _03.
	/// </summary>
	public const string T_ADVENTURE_PAINT_SCARECROW_01 = "T_ADVENTURE_PAINT_SCARECROW_01";
	public const string T_ADVENTURE_PAINT_SCARECROW_02 = "T_ADVENTURE_PAINT_SCARECROW_02";
	public const string T_ADVENTURE_PAINT_SCARECROW_03 = "T_ADVENTURE_PAINT_SCARECROW_03";
	/// <summary>
	/// PARROT_FEED has two entries, _01 and _02.
	/// </summary>
	public const string T_ADVENTURE_PARROT_FEED_01 = "T_ADVENTURE_PARROT_FEED_01";
	public const string T_ADVENTURE_PARROT_FEED_02 = "T_ADVENTURE_PARROT_FEED_02";
	/// <summary>
	/// DISTANCE (_01 to _03), END and START (_01 to _05) all sit under the PARROT_HUNT stem; their
	/// order in this list follows the letters D, E, S and says nothing about any order of use.
	/// </summary>
	public const string T_ADVENTURE_PARROT_HUNT_DISTANCE_01 = "T_ADVENTURE_PARROT_HUNT_DISTANCE_01";
	public const string T_ADVENTURE_PARROT_HUNT_DISTANCE_02 = "T_ADVENTURE_PARROT_HUNT_DISTANCE_02";
	public const string T_ADVENTURE_PARROT_HUNT_DISTANCE_03 = "T_ADVENTURE_PARROT_HUNT_DISTANCE_03";
	public const string T_ADVENTURE_PARROT_HUNT_END = "T_ADVENTURE_PARROT_HUNT_END";
	public const string T_ADVENTURE_PARROT_HUNT_START_01 = "T_ADVENTURE_PARROT_HUNT_START_01";
	public const string T_ADVENTURE_PARROT_HUNT_START_02 = "T_ADVENTURE_PARROT_HUNT_START_02";
	public const string T_ADVENTURE_PARROT_HUNT_START_03 = "T_ADVENTURE_PARROT_HUNT_START_03";
	public const string T_ADVENTURE_PARROT_HUNT_START_04 = "T_ADVENTURE_PARROT_HUNT_START_04";
	public const string T_ADVENTURE_PARROT_HUNT_START_05 = "T_ADVENTURE_PARROT_HUNT_START_05";
	/// <summary>
	/// PICTURE runs _01 to _09, then _NEW; all nine indexes are single digits, yet each is still
	/// padded to two characters.
	/// </summary>
	public const string T_ADVENTURE_PICTURE_01 = "T_ADVENTURE_PICTURE_01";
	public const string T_ADVENTURE_PICTURE_02 = "T_ADVENTURE_PICTURE_02";
	public const string T_ADVENTURE_PICTURE_03 = "T_ADVENTURE_PICTURE_03";
	public const string T_ADVENTURE_PICTURE_04 = "T_ADVENTURE_PICTURE_04";
	public const string T_ADVENTURE_PICTURE_05 = "T_ADVENTURE_PICTURE_05";
	public const string T_ADVENTURE_PICTURE_06 = "T_ADVENTURE_PICTURE_06";
	public const string T_ADVENTURE_PICTURE_07 = "T_ADVENTURE_PICTURE_07";
	public const string T_ADVENTURE_PICTURE_08 = "T_ADVENTURE_PICTURE_08";
	public const string T_ADVENTURE_PICTURE_09 = "T_ADVENTURE_PICTURE_09";
	public const string T_ADVENTURE_PICTURE_NEW = "T_ADVENTURE_PICTURE_NEW";
	/// <summary>
	/// PIRATES_HAT has three entries; PIRATES_PARROT below has five.
	/// </summary>
	public const string T_ADVENTURE_PIRATES_HAT_01 = "T_ADVENTURE_PIRATES_HAT_01";
	public const string T_ADVENTURE_PIRATES_HAT_02 = "T_ADVENTURE_PIRATES_HAT_02";
	public const string T_ADVENTURE_PIRATES_HAT_03 = "T_ADVENTURE_PIRATES_HAT_03";
	/// <summary>
	/// PIRATES_PARROT runs _01 to _05 and is separate from the PARROT_FEED and PARROT_HUNT keys
	/// above, which lack the PIRATES_ stem.
	/// </summary>
	public const string T_ADVENTURE_PIRATES_PARROT_01 = "T_ADVENTURE_PIRATES_PARROT_01";
	public const string T_ADVENTURE_PIRATES_PARROT_02 = "T_ADVENTURE_PIRATES_PARROT_02";
	public const string T_ADVENTURE_PIRATES_PARROT_03 = "T_ADVENTURE_PIRATES_PARROT_03";
	public const string T_ADVENTURE_PIRATES_PARROT_04 = "T_ADVENTURE_PIRATES_PARROT_04";
	public const string T_ADVENTURE_PIRATES_PARROT_05 = "T_ADVENTURE_PIRATES_PARROT_05";
	/// <summary>
	/// SCARECROW_MAP runs _01 to _04; STAKE_MAP further down runs _01 to _03.
	/// </summary>
	public const string T_ADVENTURE_SCARECROW_MAP_01 = "T_ADVENTURE_SCARECROW_MAP_01";
	public const string T_ADVENTURE_SCARECROW_MAP_02 = "T_ADVENTURE_SCARECROW_MAP_02";
	public const string T_ADVENTURE_SCARECROW_MAP_03 = "T_ADVENTURE_SCARECROW_MAP_03";
	public const string T_ADVENTURE_SCARECROW_MAP_04 = "T_ADVENTURE_SCARECROW_MAP_04";
	/// <summary>
	/// SHEAR_SHEEP has two entries.
	/// </summary>
	public const string T_ADVENTURE_SHEAR_SHEEP_01 = "T_ADVENTURE_SHEAR_SHEEP_01";
	public const string T_ADVENTURE_SHEAR_SHEEP_02 = "T_ADVENTURE_SHEAR_SHEEP_02";
	public const string T_ADVENTURE_STAKE_MAP_01 = "T_ADVENTURE_STAKE_MAP_01";
	public const string T_ADVENTURE_STAKE_MAP_02 = "T_ADVENTURE_STAKE_MAP_02";
	public const string T_ADVENTURE_STAKE_MAP_03 = "T_ADVENTURE_STAKE_MAP_03";
	/// <summary>
	/// The title key sorts among the series as T, after STAKE_MAP and before WATERFALL.
	/// </summary>
	public const string T_ADVENTURE_TITLE = "T_ADVENTURE_TITLE";
	/// <summary>
	/// WATERFALL runs _01 to _04 and WATERMILL _01 to _05; together they close the ADVENTURE group,
	/// which holds 110 constants from T_ADVENTURE_BOOK through T_ADVENTURE_WATERMILL_05.
	/// </summary>
	public const string T_ADVENTURE_WATERFALL_01 = "T_ADVENTURE_WATERFALL_01";
	public const string T_ADVENTURE_WATERFALL_02 = "T_ADVENTURE_WATERFALL_02";
	public const string T_ADVENTURE_WATERFALL_03 = "T_ADVENTURE_WATERFALL_03";
	public const string T_ADVENTURE_WATERFALL_04 = "T_ADVENTURE_WATERFALL_04";
	public const string T_ADVENTURE_WATERMILL_01 = "T_ADVENTURE_WATERMILL_01";
	public const string T_ADVENTURE_WATERMILL_02 = "T_ADVENTURE_WATERMILL_02";
	public const string T_ADVENTURE_WATERMILL_03 = "T_ADVENTURE_WATERMILL_03";
	public const string T_ADVENTURE_WATERMILL_04 = "T_ADVENTURE_WATERMILL_04";
	public const string T_ADVENTURE_WATERMILL_05 = "T_ADVENTURE_WATERMILL_05";
	/// <summary>
	/// Nine keys share the ANDROIDM_PERMISSION prefix. BUTTON_SURE and the plain SURE further down
	/// are two different strings, and so are READ and OBB_READ, so picking the wrong one compiles
	/// but yields a different key.
	/// </summary>
	public const string T_ANDROIDM_PERMISSION_BUTTON_RETRY = "T_ANDROIDM_PERMISSION_BUTTON_RETRY";
	public const string T_ANDROIDM_PERMISSION_BUTTON_SURE = "T_ANDROIDM_PERMISSION_BUTTON_SURE";
	public const string T_ANDROIDM_PERMISSION_DOWNLOAD_FAILED = "T_ANDROIDM_PERMISSION_DOWNLOAD_FAILED";
	public const string T_ANDROIDM_PERMISSION_HEADLINE = "T_ANDROIDM_PERMISSION_HEADLINE";
	public const string T_ANDROIDM_PERMISSION_OBB_READ = "T_ANDROIDM_PERMISSION_OBB_READ";
	public const string T_ANDROIDM_PERMISSION_OBB_TEXT = "T_ANDROIDM_PERMISSION_OBB_TEXT";
	public const string T_ANDROIDM_PERMISSION_READ = "T_ANDROIDM_PERMISSION_READ";
	public const string T_ANDROIDM_PERMISSION_STORAGE_TEXT = "T_ANDROIDM_PERMISSION_STORAGE_TEXT";
	public const string T_ANDROIDM_PERMISSION_SURE = "T_ANDROIDM_PERMISSION_SURE";
	/// <summary>
	/// A standalone key with no prefix group.
	/// </summary>
	public const string T_APPNAME = "T_APPNAME";
	/// <summary>
	/// ASK_FRIEND and GIVE_FRIEND are separate keys sorted far apart, the second under G.
	/// </summary>
	public const string T_ASK_FRIEND = "T_ASK_FRIEND";
	public const string T_BONUS_QUEST = "T_BONUS_QUEST";
	/// <summary>
	/// Four separate keys end in CONTINUE: T_ADS_CONTINUE, this one, T_CONTROLS_CONTINUE and
	/// T_FORCED_ADS_CONTINUE; all four have distinct values.
	/// </summary>
	public const string T_BUTTON_CONTINUE = "T_BUTTON_CONTINUE";
	public const string T_BUY_ITEM_MESSAGE = "T_BUY_ITEM_MESSAGE";
	/// <summary>
	/// CATEGORY_DESC has four suffixes (BUILDINGS, ENVIRONMENT, PLANT, SHEEP) while CATEGORY_NAME
	/// has six, adding DECO and HATS, so pairing a NAME key with a DESC key by suffix finds no DESC
	/// key for those two.
	/// </summary>
	public const string T_CATEGORY_DESC_BUILDINGS = "T_CATEGORY_DESC_BUILDINGS";
	public const string T_CATEGORY_DESC_ENVIRONMENT = "T_CATEGORY_DESC_ENVIRONMENT";
	public const string T_CATEGORY_DESC_PLANT = "T_CATEGORY_DESC_PLANT";
	public const string T_CATEGORY_DESC_SHEEP = "T_CATEGORY_DESC_SHEEP";
	public const string T_CATEGORY_NAME_BUILDINGS = "T_CATEGORY_NAME_BUILDINGS";
	public const string T_CATEGORY_NAME_DECO = "T_CATEGORY_NAME_DECO";
	public const string T_CATEGORY_NAME_ENVIRONMENT = "T_CATEGORY_NAME_ENVIRONMENT";
	public const string T_CATEGORY_NAME_HATS = "T_CATEGORY_NAME_HATS";
	public const string T_CATEGORY_NAME_PLANT = "T_CATEGORY_NAME_PLANT";
	public const string T_CATEGORY_NAME_SHEEP = "T_CATEGORY_NAME_SHEEP";
	/// <summary>
	/// The CHALLENGE_DESC group spans 90 unnumbered keys, from BABY_MILK to WATER_FLOWERS, each
	/// told apart only by its suffix.
	/// </summary>
	public const string T_CHALLENGE_DESC_BABY_MILK = "T_CHALLENGE_DESC_BABY_MILK";
	public const string T_CHALLENGE_DESC_BABY_TRAMPOLINE = "T_CHALLENGE_DESC_BABY_TRAMPOLINE";
	public const string T_CHALLENGE_DESC_BIRD = "T_CHALLENGE_DESC_BIRD";
	public const string T_CHALLENGE_DESC_BLACK_SHEEP = "T_CHALLENGE_DESC_BLACK_SHEEP";
	/// <summary>
	/// BREAK_EGGS comes before BREAK_EGG_FALL because, in ordinal comparison, 'S' comes before '_'.
	/// </summary>
	public const string T_CHALLENGE_DESC_BREAK_EGGS = "T_CHALLENGE_DESC_BREAK_EGGS";
	public const string T_CHALLENGE_DESC_BREAK_EGG_FALL = "T_CHALLENGE_DESC_BREAK_EGG_FALL";
	public const string T_CHALLENGE_DESC_CHAIN_LIGHTNING = "T_CHALLENGE_DESC_CHAIN_LIGHTNING";
	/// <summary>
	/// This suffix is written HAPPYSTARS as one word, while T_CHALLENGE_DESC_HAPPY_STARS further
	/// down uses an underscore; both exist, and they are different keys.
	/// </summary>
	public const string T_CHALLENGE_DESC_COLLECT_HAPPYSTARS = "T_CHALLENGE_DESC_COLLECT_HAPPYSTARS";
	public const string T_CHALLENGE_DESC_COLLECT_PETALS = "T_CHALLENGE_DESC_COLLECT_PETALS";
	public const string T_CHALLENGE_DESC_COLLECT_WOOD = "T_CHALLENGE_DESC_COLLECT_WOOD";
	public const string T_CHALLENGE_DESC_COLLECT_WOOL = "T_CHALLENGE_DESC_COLLECT_WOOL";
	/// <summary>
	/// COLOR_RANDOM and COLOR_SPECIFIC mirror HAT_RANDOM and HAT_SPECIFIC further down; each pair
	/// has exactly these two suffixes.
	/// </summary>
	public const string T_CHALLENGE_DESC_COLOR_RANDOM = "T_CHALLENGE_DESC_COLOR_RANDOM";
	public const string T_CHALLENGE_DESC_COLOR_SPECIFIC = "T_CHALLENGE_DESC_COLOR_SPECIFIC";
	public const string T_CHALLENGE_DESC_DECO_CATEGORY = "T_CHALLENGE_DESC_DECO_CATEGORY";
	public const string T_CHALLENGE_DESC_DECO_ITEMS = "T_CHALLENGE_DESC_DECO_ITEMS";
	public const string T_CHALLENGE_DESC_DESTROY_FLOWERS = "T_CHALLENGE_DESC_DESTROY_FLOWERS";
	public const string T_CHALLENGE_DESC_DESTROY_MUSHROOMS = "T_CHALLENGE_DESC_DESTROY_MUSHROOMS";
	public const string T_CHALLENGE_DESC_DESTROY_TREE = "T_CHALLENGE_DESC_DESTROY_TREE";
	public const string T_CHALLENGE_DESC_DRENCH_SHEEP = "T_CHALLENGE_DESC_DRENCH_SHEEP";
	public const string T_CHALLENGE_DESC_ENVIRONMENT = "T_CHALLENGE_DESC_ENVIRONMENT";
	public const string T_CHALLENGE_DESC_EXTINGUISH_CAMPFIRE = "T_CHALLENGE_DESC_EXTINGUISH_CAMPFIRE";
	public const string T_CHALLENGE_DESC_FAR_ROLL = "T_CHALLENGE_DESC_FAR_ROLL";
	public const string T_CHALLENGE_DESC_FEED_APPLES = "T_CHALLENGE_DESC_FEED_APPLES";
	public const string T_CHALLENGE_DESC_FETCH_WATER = "T_CHALLENGE_DESC_FETCH_WATER";
	public const string T_CHALLENGE_DESC_FLOCK_LIMIT = "T_CHALLENGE_DESC_FLOCK_LIMIT";
	public const string T_CHALLENGE_DESC_FREEZING_LIGHTNING = "T_CHALLENGE_DESC_FREEZING_LIGHTNING";
	public const string T_CHALLENGE_DESC_GROW_FLOWERS = "T_CHALLENGE_DESC_GROW_FLOWERS";
	public const string T_CHALLENGE_DESC_GROW_GRASS = "T_CHALLENGE_DESC_GROW_GRASS";
	public const string T_CHALLENGE_DESC_HAPPY_STARS = "T_CHALLENGE_DESC_HAPPY_STARS";
	public const string T_CHALLENGE_DESC_HAT_RANDOM = "T_CHALLENGE_DESC_HAT_RANDOM";
	public const string T_CHALLENGE_DESC_HAT_SPECIFIC = "T_CHALLENGE_DESC_HAT_SPECIFIC";
	public const string T_CHALLENGE_DESC_HIT_BABY_SHEEP = "T_CHALLENGE_DESC_HIT_BABY_SHEEP";
	public const string T_CHALLENGE_DESC_HIT_SHEEP = "T_CHALLENGE_DESC_HIT_SHEEP";
	public const string T_CHALLENGE_DESC_HOT_WATER_BOTTLE = "T_CHALLENGE_DESC_HOT_WATER_BOTTLE";
	public const string T_CHALLENGE_DESC_INCREASE_PASTURE = "T_CHALLENGE_DESC_INCREASE_PASTURE";
	public const string T_CHALLENGE_DESC_INJECTION = "T_CHALLENGE_DESC_INJECTION";
	public const string T_CHALLENGE_DESC_INTERRUPT_TALK = "T_CHALLENGE_DESC_INTERRUPT_TALK";
	public const string T_CHALLENGE_DESC_MERGE_CLOUDS = "T_CHALLENGE_DESC_MERGE_CLOUDS";
	public const string T_CHALLENGE_DESC_MORNING_COFFEE = "T_CHALLENGE_DESC_MORNING_COFFEE";
	public const string T_CHALLENGE_DESC_MULTI_COLOR = "T_CHALLENGE_DESC_MULTI_COLOR";
	public const string T_CHALLENGE_DESC_NEW_SHEEP = "T_CHALLENGE_DESC_NEW_SHEEP";
	public const string T_CHALLENGE_DESC_PARROT_ROLL = "T_CHALLENGE_DESC_PARROT_ROLL";
	public const string T_CHALLENGE_DESC_PERFUME_SHEEP = "T_CHALLENGE_DESC_PERFUME_SHEEP";
	/// <summary>
	/// Fourteen keys share the PHOTO_ stem, from CAMERA_LOOK to SNOWMAN; PHOTO_SHARE and
	/// PHOTO_SHARE_EASTER_EGG are separate, the shorter one sorting first.
	/// </summary>
	public const string T_CHALLENGE_DESC_PHOTO_CAMERA_LOOK = "T_CHALLENGE_DESC_PHOTO_CAMERA_LOOK";
	public const string T_CHALLENGE_DESC_PHOTO_CONVERSATION = "T_CHALLENGE_DESC_PHOTO_CONVERSATION";
	public const string T_CHALLENGE_DESC_PHOTO_COUNT_SHEEP = "T_CHALLENGE_DESC_PHOTO_COUNT_SHEEP";
	public const string T_CHALLENGE_DESC_PHOTO_DECO_OBJECTS = "T_CHALLENGE_DESC_PHOTO_DECO_OBJECTS";
	public const string T_CHALLENGE_DESC_PHOTO_EASTER_DECO = "T_CHALLENGE_DESC_PHOTO_EASTER_DECO";
	public const string T_CHALLENGE_DESC_PHOTO_FLY = "T_CHALLENGE_DESC_PHOTO_FLY";
	public const string T_CHALLENGE_DESC_PHOTO_LIGHTNING_SHEEP = "T_CHALLENGE_DESC_PHOTO_LIGHTNING_SHEEP";
	public const string T_CHALLENGE_DESC_PHOTO_MOAI_SELFIE = "T_CHALLENGE_DESC_PHOTO_MOAI_SELFIE";
	public const string T_CHALLENGE_DESC_PHOTO_NAKED = "T_CHALLENGE_DESC_PHOTO_NAKED";
	public const string T_CHALLENGE_DESC_PHOTO_ROLL = "T_CHALLENGE_DESC_PHOTO_ROLL";
	public const string T_CHALLENGE_DESC_PHOTO_SHARE = "T_CHALLENGE_DESC_PHOTO_SHARE";
	public const string T_CHALLENGE_DESC_PHOTO_SHARE_EASTER_EGG = "T_CHALLENGE_DESC_PHOTO_SHARE_EASTER_EGG";
	public const string T_CHALLENGE_DESC_PHOTO_SILENCE = "T_CHALLENGE_DESC_PHOTO_SILENCE";
	public const string T_CHALLENGE_DESC_PHOTO_SNOWMAN = "T_CHALLENGE_DESC_PHOTO_SNOWMAN";
	public const string T_CHALLENGE_DESC_PICK_APPLES = "T_CHALLENGE_DESC_PICK_APPLES";
	public const string T_CHALLENGE_DESC_PLANT_RANDOM = "T_CHALLENGE_DESC_PLANT_RANDOM";
	public const string T_CHALLENGE_DESC_PUDDLES = "T_CHALLENGE_DESC_PUDDLES";
	public const string T_CHALLENGE_DESC_RAMP = "T_CHALLENGE_DESC_RAMP";
	public const string T_CHALLENGE_DESC_REIGNITE_CAMPFIRE = "T_CHALLENGE_DESC_REIGNITE_CAMPFIRE";
	public const string T_CHALLENGE_DESC_REMOVE_DECO_OBJECT = "T_CHALLENGE_DESC_REMOVE_DECO_OBJECT";
	public const string T_CHALLENGE_DESC_REVIVE_SHEEP = "T_CHALLENGE_DESC_REVIVE_SHEEP";
	public const string T_CHALLENGE_DESC_ROLL_EGG = "T_CHALLENGE_DESC_ROLL_EGG";
	public const string T_CHALLENGE_DESC_SEESAW = "T_CHALLENGE_DESC_SEESAW";
	/// <summary>
	/// SHEAR_ALL_SHEEP differs from the ADVENTURE SHEAR_SHEEP keys by prefix and wording, so
	/// neither can be derived from the other.
	/// </summary>
	public const string T_CHALLENGE_DESC_SHEAR_ALL_SHEEP = "T_CHALLENGE_DESC_SHEAR_ALL_SHEEP";
	public const string T_CHALLENGE_DESC_SHEEP_DRINK = "T_CHALLENGE_DESC_SHEEP_DRINK";
	public const string T_CHALLENGE_DESC_SHEEP_EAT = "T_CHALLENGE_DESC_SHEEP_EAT";
	public const string T_CHALLENGE_DESC_SHEEP_IMPACT = "T_CHALLENGE_DESC_SHEEP_IMPACT";
	public const string T_CHALLENGE_DESC_SHEEP_ROLL = "T_CHALLENGE_DESC_SHEEP_ROLL";
	public const string T_CHALLENGE_DESC_SHEEP_WISH = "T_CHALLENGE_DESC_SHEEP_WISH";
	public const string T_CHALLENGE_DESC_SLED = "T_CHALLENGE_DESC_SLED";
	public const string T_CHALLENGE_DESC_SLED_RAMP = "T_CHALLENGE_DESC_SLED_RAMP";
	public const string T_CHALLENGE_DESC_SLEEP_LIGHTNING = "T_CHALLENGE_DESC_SLEEP_LIGHTNING";
	/// <summary>
	/// The bare SNOWBALL key sorts before SNOWBALL_ALL and SNOWBALL_RESCUE because a string that is
	/// a prefix of another always precedes it in ordinal order.
	/// </summary>
	public const string T_CHALLENGE_DESC_SNOWBALL = "T_CHALLENGE_DESC_SNOWBALL";
	public const string T_CHALLENGE_DESC_SNOWBALL_ALL = "T_CHALLENGE_DESC_SNOWBALL_ALL";
	public const string T_CHALLENGE_DESC_SNOWBALL_RESCUE = "T_CHALLENGE_DESC_SNOWBALL_RESCUE";
	public const string T_CHALLENGE_DESC_SNOWMAN = "T_CHALLENGE_DESC_SNOWMAN";
	public const string T_CHALLENGE_DESC_SNOWMAN_ROLL = "T_CHALLENGE_DESC_SNOWMAN_ROLL";
	public const string T_CHALLENGE_DESC_SOMERSAULT = "T_CHALLENGE_DESC_SOMERSAULT";
	public const string T_CHALLENGE_DESC_SPLIT_CLOUDS = "T_CHALLENGE_DESC_SPLIT_CLOUDS";
	public const string T_CHALLENGE_DESC_START_RAMP = "T_CHALLENGE_DESC_START_RAMP";
	public const string T_CHALLENGE_DESC_SWING = "T_CHALLENGE_DESC_SWING";
	public const string T_CHALLENGE_DESC_SWING_FULL_LOOP = "T_CHALLENGE_DESC_SWING_FULL_LOOP";
	public const string T_CHALLENGE_DESC_THROW_SHEEP = "T_CHALLENGE_DESC_THROW_SHEEP";
	public const string T_CHALLENGE_DESC_TRAMPOLINE = "T_CHALLENGE_DESC_TRAMPOLINE";
	/// <summary>
	/// TURN_SHEEP and TURN_SHEEP_SINGLE are two keys; the shorter one is not a default for the
	/// longer.
	/// </summary>
	public const string T_CHALLENGE_DESC_TURN_SHEEP = "T_CHALLENGE_DESC_TURN_SHEEP";
	public const string T_CHALLENGE_DESC_TURN_SHEEP_SINGLE = "T_CHALLENGE_DESC_TURN_SHEEP_SINGLE";
	public const string T_CHALLENGE_DESC_WATER_FLOWERS = "T_CHALLENGE_DESC_WATER_FLOWERS";
	/// <summary>
	/// DISCOUNT follows every DESC_ key because "DI" sorts after "DE", even though it sits outside
	/// that group.
	/// </summary>
	public const string T_CHALLENGE_DISCOUNT = "T_CHALLENGE_DISCOUNT";
	/// <summary>
	/// The CHALLENGE_GEM_DESC keys exist only for the four COLLECT suffixes, HAPPYSTARS, PETALS,
	/// WOOD and WOOL, mirroring T_CHALLENGE_DESC_COLLECT_*; no other challenge suffix has a GEM
	/// form.
	/// </summary>
	public const string T_CHALLENGE_GEM_DESC_COLLECT_HAPPYSTARS = "T_CHALLENGE_GEM_DESC_COLLECT_HAPPYSTARS";
	public const string T_CHALLENGE_GEM_DESC_COLLECT_PETALS = "T_CHALLENGE_GEM_DESC_COLLECT_PETALS";
	public const string T_CHALLENGE_GEM_DESC_COLLECT_WOOD = "T_CHALLENGE_GEM_DESC_COLLECT_WOOD";
	public const string T_CHALLENGE_GEM_DESC_COLLECT_WOOL = "T_CHALLENGE_GEM_DESC_COLLECT_WOOL";
	/// <summary>
	/// HEADLINE and HEADLINE_NEW are distinct here, and so are T_QUESTS_HEADLINE_NEW and
	/// T_QUESTS_HEADLINE_SOLVED further down; the CHALLENGE and QUESTS prefixes do not share
	/// values.
	/// </summary>
	public const string T_CHALLENGE_HEADLINE = "T_CHALLENGE_HEADLINE";
	public const string T_CHALLENGE_HEADLINE_NEW = "T_CHALLENGE_HEADLINE_NEW";
	public const string T_CHALLENGE_SOLVED = "T_CHALLENGE_SOLVED";
	/// <summary>
	/// The CLOUD group holds 36 keys, from CHECK to UPLOAD.
	/// </summary>
	public const string T_CLOUD_CHECK = "T_CLOUD_CHECK";
	public const string T_CLOUD_CLOUD = "T_CLOUD_CLOUD";
	public const string T_CLOUD_CONFIRM_DOWNLOAD = "T_CLOUD_CONFIRM_DOWNLOAD";
	public const string T_CLOUD_CONFIRM_UPLOAD = "T_CLOUD_CONFIRM_UPLOAD";
	/// <summary>
	/// Four CONFLICT keys: DEVICE, HEADLINE, IN_CLOUD and SAVE.
	/// </summary>
	public const string T_CLOUD_CONFLICT_DEVICE = "T_CLOUD_CONFLICT_DEVICE";
	public const string T_CLOUD_CONFLICT_HEADLINE = "T_CLOUD_CONFLICT_HEADLINE";
	public const string T_CLOUD_CONFLICT_IN_CLOUD = "T_CLOUD_CONFLICT_IN_CLOUD";
	public const string T_CLOUD_CONFLICT_SAVE = "T_CLOUD_CONFLICT_SAVE";
	public const string T_CLOUD_DOWNLOAD = "T_CLOUD_DOWNLOAD";
	public const string T_CLOUD_ENABLE = "T_CLOUD_ENABLE";
	/// <summary>
	/// ERROR_DOWNLOAD, ERROR_SYNC and ERROR_UPLOAD match SUCCESS_DOWNLOAD, SUCCESS_SYNC and
	/// SUCCESS_UPLOAD further down one for one, so each of the three operations has a key for both
	/// outcomes.
	/// </summary>
	public const string T_CLOUD_ERROR_DOWNLOAD = "T_CLOUD_ERROR_DOWNLOAD";
	public const string T_CLOUD_ERROR_SYNC = "T_CLOUD_ERROR_SYNC";
	public const string T_CLOUD_ERROR_UPLOAD = "T_CLOUD_ERROR_UPLOAD";
	public const string T_CLOUD_EXISTING_MAPSAVE = "T_CLOUD_EXISTING_MAPSAVE";
	public const string T_CLOUD_EXISTING_PROFILE = "T_CLOUD_EXISTING_PROFILE";
	/// <summary>
	/// FIRST_START1 and FIRST_START2 put the digit straight after the word, with no underscore or
	/// padding, so the _01 form used elsewhere does not yield these names.
	/// </summary>
	public const string T_CLOUD_FIRST_START = "T_CLOUD_FIRST_START";
	public const string T_CLOUD_FIRST_START1 = "T_CLOUD_FIRST_START1";
	public const string T_CLOUD_FIRST_START2 = "T_CLOUD_FIRST_START2";
	public const string T_CLOUD_ICON_DOWNLOAD = "T_CLOUD_ICON_DOWNLOAD";
	public const string T_CLOUD_ICON_UPLOAD = "T_CLOUD_ICON_UPLOAD";
	public const string T_CLOUD_LAST_MODIFIED = "T_CLOUD_LAST_MODIFIED";
	/// <summary>
	/// These hints use a single-digit suffix after an underscore, _1 and _2, unlike the two-digit
	/// T_LOADING_HINT_01 style.
	/// </summary>
	public const string T_CLOUD_LOADING_SCREEN_HINT_1 = "T_CLOUD_LOADING_SCREEN_HINT_1";
	public const string T_CLOUD_LOADING_SCREEN_HINT_2 = "T_CLOUD_LOADING_SCREEN_HINT_2";
	public const string T_CLOUD_LOCAL = "T_CLOUD_LOCAL";
	public const string T_CLOUD_NETWORK_ERROR = "T_CLOUD_NETWORK_ERROR";
	public const string T_CLOUD_NO_SAVE = "T_CLOUD_NO_SAVE";
	public const string T_CLOUD_PLAYTIME = "T_CLOUD_PLAYTIME";
	/// <summary>
	/// SAVE_CLOUD and SAVE_LOCAL are separate from T_CLOUD_CLOUD and T_CLOUD_LOCAL above; the extra
	/// SAVE_ stem makes them different strings.
	/// </summary>
	public const string T_CLOUD_SAVE_CLOUD = "T_CLOUD_SAVE_CLOUD";
	public const string T_CLOUD_SAVE_LOCAL = "T_CLOUD_SAVE_LOCAL";
	public const string T_CLOUD_SETTINGS_HEADLINE = "T_CLOUD_SETTINGS_HEADLINE";
	public const string T_CLOUD_SETTINGS_TEXT = "T_CLOUD_SETTINGS_TEXT";
	public const string T_CLOUD_SUCCESS_DOWNLOAD = "T_CLOUD_SUCCESS_DOWNLOAD";
	public const string T_CLOUD_SUCCESS_SYNC = "T_CLOUD_SUCCESS_SYNC";
	public const string T_CLOUD_SUCCESS_UPLOAD = "T_CLOUD_SUCCESS_UPLOAD";
	public const string T_CLOUD_SYNCHRONIZE = "T_CLOUD_SYNCHRONIZE";
	public const string T_CLOUD_UPLOAD = "T_CLOUD_UPLOAD";
	/// <summary>
	/// Eleven CONTROLS keys, BACK through ZOOM, with no numbering.
	/// </summary>
	public const string T_CONTROLS_BACK = "T_CONTROLS_BACK";
	public const string T_CONTROLS_CANCEL = "T_CONTROLS_CANCEL";
	public const string T_CONTROLS_CONFIRM = "T_CONTROLS_CONFIRM";
	public const string T_CONTROLS_CONTINUE = "T_CONTROLS_CONTINUE";
	public const string T_CONTROLS_MENU = "T_CONTROLS_MENU";
	public const string T_CONTROLS_MOVE = "T_CONTROLS_MOVE";
	public const string T_CONTROLS_PAUSE = "T_CONTROLS_PAUSE";
	public const string T_CONTROLS_QUIT = "T_CONTROLS_QUIT";
	public const string T_CONTROLS_SELECT = "T_CONTROLS_SELECT";
	public const string T_CONTROLS_START = "T_CONTROLS_START";
	public const string T_CONTROLS_ZOOM = "T_CONTROLS_ZOOM";
	/// <summary>
	/// CROSS_PROMO has four keys, HEADER, LATER, TEXT and YES; the RATING group further down uses
	/// the same four suffixes and adds LATER_OLD.
	/// </summary>
	public const string T_CROSS_PROMO_HEADER = "T_CROSS_PROMO_HEADER";
	public const string T_CROSS_PROMO_LATER = "T_CROSS_PROMO_LATER";
	public const string T_CROSS_PROMO_TEXT = "T_CROSS_PROMO_TEXT";
	public const string T_CROSS_PROMO_YES = "T_CROSS_PROMO_YES";
	/// <summary>
	/// DAILY_REWARD is unrelated by value to the NOTIFICATION_DAILY_REWARD series; those carry an
	/// extra prefix and a number.
	/// </summary>
	public const string T_DAILY_REWARD = "T_DAILY_REWARD";
	/// <summary>
	/// Singular and plural are two separate keys, T_DAY and T_DAYS; nothing in this class picks
	/// between them.
	/// </summary>
	public const string T_DAY = "T_DAY";
	public const string T_DAYS = "T_DAYS";
	public const string T_DOUBLE_REWARD = "T_DOUBLE_REWARD";
	/// <summary>
	/// The TEXT entry comes before TITLE by ordinal order ('E' before 'I').
	/// </summary>
	public const string T_ENVIRONMENT_CHANGED_TEXT = "T_ENVIRONMENT_CHANGED_TEXT";
	public const string T_ENVIRONMENT_CHANGED_TITLE = "T_ENVIRONMENT_CHANGED_TITLE";
	/// <summary>
	/// The unsuffixed _LIKE key is its own entry, followed by HEADER, LATER, SHORT, TEXT and YES,
	/// and then two REWARD keys that carry a different stem.
	/// </summary>
	public const string T_FACEBOOK_LIKE = "T_FACEBOOK_LIKE";
	public const string T_FACEBOOK_LIKE_HEADER = "T_FACEBOOK_LIKE_HEADER";
	public const string T_FACEBOOK_LIKE_LATER = "T_FACEBOOK_LIKE_LATER";
	public const string T_FACEBOOK_LIKE_SHORT = "T_FACEBOOK_LIKE_SHORT";
	public const string T_FACEBOOK_LIKE_TEXT = "T_FACEBOOK_LIKE_TEXT";
	public const string T_FACEBOOK_LIKE_YES = "T_FACEBOOK_LIKE_YES";
	public const string T_FACEBOOK_REWARD_QUESTION = "T_FACEBOOK_REWARD_QUESTION";
	public const string T_FACEBOOK_REWARD_TEXT = "T_FACEBOOK_REWARD_TEXT";
	/// <summary>
	/// FIRST_LOADING_HINT runs _01 to _09, while T_LOADING_HINT runs _01 to _13, so an index valid
	/// in the longer series, such as 12, has no key in this one.
	/// </summary>
	public const string T_FIRST_LOADING_HINT_01 = "T_FIRST_LOADING_HINT_01";
	public const string T_FIRST_LOADING_HINT_02 = "T_FIRST_LOADING_HINT_02";
	public const string T_FIRST_LOADING_HINT_03 = "T_FIRST_LOADING_HINT_03";
	public const string T_FIRST_LOADING_HINT_04 = "T_FIRST_LOADING_HINT_04";
	public const string T_FIRST_LOADING_HINT_05 = "T_FIRST_LOADING_HINT_05";
	public const string T_FIRST_LOADING_HINT_06 = "T_FIRST_LOADING_HINT_06";
	public const string T_FIRST_LOADING_HINT_07 = "T_FIRST_LOADING_HINT_07";
	public const string T_FIRST_LOADING_HINT_08 = "T_FIRST_LOADING_HINT_08";
	public const string T_FIRST_LOADING_HINT_09 = "T_FIRST_LOADING_HINT_09";
	/// <summary>
	/// FORCED_ADS has five keys; the REMOVE_ADS group further down shares FREE, HEADER, PAY and
	/// TEXT but has NO instead of CONTINUE.
	/// </summary>
	public const string T_FORCED_ADS_CONTINUE = "T_FORCED_ADS_CONTINUE";
	public const string T_FORCED_ADS_FREE = "T_FORCED_ADS_FREE";
	public const string T_FORCED_ADS_HEADER = "T_FORCED_ADS_HEADER";
	public const string T_FORCED_ADS_PAY = "T_FORCED_ADS_PAY";
	public const string T_FORCED_ADS_TEXT = "T_FORCED_ADS_TEXT";
	/// <summary>
	/// Four FREE keys exist with different stems: T_FREE, T_FORCED_ADS_FREE, T_PRICE_FREE and
	/// T_REMOVE_ADS_FREE.
	/// </summary>
	public const string T_FREE = "T_FREE";
	/// <summary>
	/// CHARGE and CHARGES form another singular and plural pair.
	/// </summary>
	public const string T_FREE_ITEM_CHARGE = "T_FREE_ITEM_CHARGE";
	public const string T_FREE_ITEM_CHARGES = "T_FREE_ITEM_CHARGES";
	/// <summary>
	/// Six ERROR_ keys sit under this prefix, followed by OK and TITLE.
	/// </summary>
	public const string T_GAMECENTER_ERROR_AUTHENTICATING = "T_GAMECENTER_ERROR_AUTHENTICATING";
	public const string T_GAMECENTER_ERROR_CANCELLED = "T_GAMECENTER_ERROR_CANCELLED";
	public const string T_GAMECENTER_ERROR_CHALLENGE_INVALID = "T_GAMECENTER_ERROR_CHALLENGE_INVALID";
	public const string T_GAMECENTER_ERROR_GENERIC = "T_GAMECENTER_ERROR_GENERIC";
	public const string T_GAMECENTER_ERROR_NOT_AUTHENTICATED = "T_GAMECENTER_ERROR_NOT_AUTHENTICATED";
	public const string T_GAMECENTER_ERROR_UNEXPECTED_CONNECTION = "T_GAMECENTER_ERROR_UNEXPECTED_CONNECTION";
	public const string T_GAMECENTER_OK = "T_GAMECENTER_OK";
	public const string T_GAMECENTER_TITLE = "T_GAMECENTER_TITLE";
	/// <summary>
	/// Eight GAMEPAD_HINT keys. GAMEPAD sorts before GAME_SCREENSHOT because 'P' precedes '_', and
	/// the C-prefixed group above comes first for the same reason.
	/// </summary>
	public const string T_GAMEPAD_HINT_CLOUD_LIGHTNING = "T_GAMEPAD_HINT_CLOUD_LIGHTNING";
	public const string T_GAMEPAD_HINT_CLOUD_SPLIT = "T_GAMEPAD_HINT_CLOUD_SPLIT";
	public const string T_GAMEPAD_HINT_DELETE = "T_GAMEPAD_HINT_DELETE";
	public const string T_GAMEPAD_HINT_LONGPRESS_OBJECT = "T_GAMEPAD_HINT_LONGPRESS_OBJECT";
	public const string T_GAMEPAD_HINT_LONGPRESS_SHEEP = "T_GAMEPAD_HINT_LONGPRESS_SHEEP";
	public const string T_GAMEPAD_HINT_RANDOMIZE_PROP = "T_GAMEPAD_HINT_RANDOMIZE_PROP";
	public const string T_GAMEPAD_HINT_SHEEP_TAILSHOT = "T_GAMEPAD_HINT_SHEEP_TAILSHOT";
	public const string T_GAMEPAD_HINT_SHEEP_TOGGLE_HEIGHT = "T_GAMEPAD_HINT_SHEEP_TOGGLE_HEIGHT";
	/// <summary>
	/// Three SCREENSHOT keys: FAILED, SUCCESS and TO_GALLERY.
	/// </summary>
	public const string T_GAME_SCREENSHOT_FAILED = "T_GAME_SCREENSHOT_FAILED";
	public const string T_GAME_SCREENSHOT_SUCCESS = "T_GAME_SCREENSHOT_SUCCESS";
	public const string T_GAME_SCREENSHOT_TO_GALLERY = "T_GAME_SCREENSHOT_TO_GALLERY";
	public const string T_GEM_POPUP_HEADLINE = "T_GEM_POPUP_HEADLINE";
	/// <summary>
	/// The GIFTS_ keys come before the GIFT_ keys because 'S' sorts before '_'; the prefixes
	/// differ, so a prefix test on "T_GIFT_" does not match the GIFTS_ entries.
	/// </summary>
	public const string T_GIFTS_ASK_HEADLINE = "T_GIFTS_ASK_HEADLINE";
	public const string T_GIFTS_INGOING_REQUEST = "T_GIFTS_INGOING_REQUEST";
	public const string T_GIFTS_OUTGOING_REQUEST = "T_GIFTS_OUTGOING_REQUEST";
	public const string T_GIFTS_OVERVIEW_HEADLINE = "T_GIFTS_OVERVIEW_HEADLINE";
	public const string T_GIFT_ACCEPT = "T_GIFT_ACCEPT";
	public const string T_GIFT_INGOING_GIFT = "T_GIFT_INGOING_GIFT";
	public const string T_GIFT_REJECT = "T_GIFT_REJECT";
	public const string T_GIVE_FRIEND = "T_GIVE_FRIEND";
	/// <summary>
	/// Five analytics keys; TEXT and TEXT_SHORT are separate entries rather than one key used at
	/// two lengths.
	/// </summary>
	public const string T_GOOGLE_ANALYTICS_NO = "T_GOOGLE_ANALYTICS_NO";
	public const string T_GOOGLE_ANALYTICS_TEXT = "T_GOOGLE_ANALYTICS_TEXT";
	public const string T_GOOGLE_ANALYTICS_TEXT_SHORT = "T_GOOGLE_ANALYTICS_TEXT_SHORT";
	public const string T_GOOGLE_ANALYTICS_TITLE = "T_GOOGLE_ANALYTICS_TITLE";
	public const string T_GOOGLE_ANALYTICS_YES = "T_GOOGLE_ANALYTICS_YES";
	/// <summary>
	/// GUEST, LOGIN, LOGIN_TEXT, LOGIN_TITLE and LOGOUT share this prefix.
	/// </summary>
	public const string T_GOOGLE_GUEST = "T_GOOGLE_GUEST";
	public const string T_GOOGLE_LOGIN = "T_GOOGLE_LOGIN";
	public const string T_GOOGLE_LOGIN_TEXT = "T_GOOGLE_LOGIN_TEXT";
	public const string T_GOOGLE_LOGIN_TITLE = "T_GOOGLE_LOGIN_TITLE";
	public const string T_GOOGLE_LOGOUT = "T_GOOGLE_LOGOUT";
	/// <summary>
	/// The HINT group has 23 keys. COLD, HUNGRY and THIRSTY also occur as suffixes under
	/// T_OVERVIEW_, but under different prefixes, so the values differ.
	/// </summary>
	public const string T_HINT_COLD = "T_HINT_COLD";
	public const string T_HINT_DISRUPT = "T_HINT_DISRUPT";
	public const string T_HINT_DRINK = "T_HINT_DRINK";
	public const string T_HINT_EAT = "T_HINT_EAT";
	public const string T_HINT_FEED_FLOWERS = "T_HINT_FEED_FLOWERS";
	public const string T_HINT_HAPPY_STARS = "T_HINT_HAPPY_STARS";
	public const string T_HINT_HAT = "T_HINT_HAT";
	public const string T_HINT_HEART = "T_HINT_HEART";
	public const string T_HINT_HUNGRY = "T_HINT_HUNGRY";
	public const string T_HINT_LONGPRESS_ITEM = "T_HINT_LONGPRESS_ITEM";
	public const string T_HINT_MERGE_CLOUDS = "T_HINT_MERGE_CLOUDS";
	public const string T_HINT_PICK_FLOWERS = "T_HINT_PICK_FLOWERS";
	public const string T_HINT_PLANT_FLOWERS = "T_HINT_PLANT_FLOWERS";
	public const string T_HINT_PLAY = "T_HINT_PLAY";
	public const string T_HINT_POISONED = "T_HINT_POISONED";
	/// <summary>
	/// Here the word is PUDDLES, plural, whereas the tutorial keys use PUDDLE_LARGE and
	/// PUDDLE_SMALL; composing one from the other gives no match.
	/// </summary>
	public const string T_HINT_PUDDLES_LARGE = "T_HINT_PUDDLES_LARGE";
	public const string T_HINT_PUDDLES_SMALL = "T_HINT_PUDDLES_SMALL";
	public const string T_HINT_ROLL = "T_HINT_ROLL";
	public const string T_HINT_THIRSTY = "T_HINT_THIRSTY";
	public const string T_HINT_THROW = "T_HINT_THROW";
	public const string T_HINT_TURN = "T_HINT_TURN";
	public const string T_HINT_WOOD = "T_HINT_WOOD";
	public const string T_HINT_WOOL = "T_HINT_WOOL";
	/// <summary>
	/// The IAP keys come in NAME and TEXT pairs for GEM_PACKAGE and REMOVE_ADS, plus a single
	/// RESTORE_TRANSACTIONS_TEXT.
	/// </summary>
	public const string T_IAP_GEM_PACKAGE_NAME = "T_IAP_GEM_PACKAGE_NAME";
	public const string T_IAP_GEM_PACKAGE_TEXT = "T_IAP_GEM_PACKAGE_TEXT";
	public const string T_IAP_REMOVE_ADS_NAME = "T_IAP_REMOVE_ADS_NAME";
	public const string T_IAP_REMOVE_ADS_TEXT = "T_IAP_REMOVE_ADS_TEXT";
	public const string T_IAP_RESTORE_TRANSACTIONS_TEXT = "T_IAP_RESTORE_TRANSACTIONS_TEXT";
	public const string T_ICLOUD_DRIVE_DEACTIVATED = "T_ICLOUD_DRIVE_DEACTIVATED";
	/// <summary>
	/// Seven INAPP keys. PURCHASES_FINISHED comes before PURCHASE_POPUP because 'S' precedes '_'.
	/// </summary>
	public const string T_INAPP_BUY = "T_INAPP_BUY";
	public const string T_INAPP_BUY_SHORT = "T_INAPP_BUY_SHORT";
	public const string T_INAPP_FAILED = "T_INAPP_FAILED";
	public const string T_INAPP_GET_IT = "T_INAPP_GET_IT";
	public const string T_INAPP_PURCHASES_FINISHED = "T_INAPP_PURCHASES_FINISHED";
	public const string T_INAPP_PURCHASE_POPUP = "T_INAPP_PURCHASE_POPUP";
	public const string T_INAPP_THANKS = "T_INAPP_THANKS";
	public const string T_INFO_COPYRIGHT = "T_INFO_COPYRIGHT";
	public const string T_INFO_DISCLAIMER_FLURRY = "T_INFO_DISCLAIMER_FLURRY";
	public const string T_INFO_DISCLAIMER_GOOGLE = "T_INFO_DISCLAIMER_GOOGLE";
	public const string T_INFO_DISCLAIMER_KIIP = "T_INFO_DISCLAIMER_KIIP";
	public const string T_INFO_DISCLAIMER_SPONSORPAY = "T_INFO_DISCLAIMER_SPONSORPAY";
	public const string T_INFO_DISCLAIMER_SUPERSONIC = "T_INFO_DISCLAIMER_SUPERSONIC";
	public const string T_INFO_FONT_BM_HANNA = "T_INFO_FONT_BM_HANNA";
	public const string T_INFO_FONT_CHONBURI = "T_INFO_FONT_CHONBURI";
	public const string T_INFO_FONT_LUCKIEST_GUY = "T_INFO_FONT_LUCKIEST_GUY";
	public const string T_INFO_FONT_M_PLUS_2P = "T_INFO_FONT_M_PLUS_2P";
	public const string T_INFO_FONT_SOURCE_HAN_SANS = "T_INFO_FONT_SOURCE_HAN_SANS";
	public const string T_INFO_FONT_TITAN_ONE = "T_INFO_FONT_TITAN_ONE";
	public const string T_INFO_HEADER = "T_INFO_HEADER";
	public const string T_INFO_OK = "T_INFO_OK";
	/// <summary>
	/// PRIVACY_POLICY and PRIVACY_POLICY_TRANSLATED are two keys with no fallback between them
	/// here.
	/// </summary>
	public const string T_INFO_PRIVACY_POLICY = "T_INFO_PRIVACY_POLICY";
	public const string T_INFO_PRIVACY_POLICY_TRANSLATED = "T_INFO_PRIVACY_POLICY_TRANSLATED";
	public const string T_INFO_SUPPORT_EMAIL = "T_INFO_SUPPORT_EMAIL";
	public const string T_INFO_TITLE = "T_INFO_TITLE";
	public const string T_INFO_VENDOR = "T_INFO_VENDOR";
	/// <summary>
	/// This prefix is INNAPP, not the INAPP used above, so the key neither sorts nor matches with
	/// the T_INAPP_ entries; its value has the same spelling.
	/// </summary>
	public const string T_INNAPP_REMOVE_ADS = "T_INNAPP_REMOVE_ADS";
	public const string T_INTERSTITIAL_COUNTDOWN = "T_INTERSTITIAL_COUNTDOWN";
	/// <summary>
	/// ITEM_DESC holds 41 keys and ITEM_NAME holds 116, so many names have no matching description;
	/// T_ITEM_NAME_AXE, for example, has no T_ITEM_DESC_AXE.
	/// </summary>
	public const string T_ITEM_DESC_APPLE_TREE_SEEDLING = "T_ITEM_DESC_APPLE_TREE_SEEDLING";
	public const string T_ITEM_DESC_BANANA_TREE_SEEDLING = "T_ITEM_DESC_BANANA_TREE_SEEDLING";
	public const string T_ITEM_DESC_BLACKBERRY_BUSH = "T_ITEM_DESC_BLACKBERRY_BUSH";
	public const string T_ITEM_DESC_CAMPFIRE = "T_ITEM_DESC_CAMPFIRE";
	public const string T_ITEM_DESC_COFFEE = "T_ITEM_DESC_COFFEE";
	public const string T_ITEM_DESC_CONIFER = "T_ITEM_DESC_CONIFER";
	public const string T_ITEM_DESC_DECO = "T_ITEM_DESC_DECO";
	/// <summary>
	/// DECO_COWBOY, DECO_FARM, DECO_PIRATE and DECO_WINTER use the same four words as the
	/// T_SCENARIO_ keys, so one suffix picks an entry from each group.
	/// </summary>
	public const string T_ITEM_DESC_DECO_COWBOY = "T_ITEM_DESC_DECO_COWBOY";
	public const string T_ITEM_DESC_DECO_FARM = "T_ITEM_DESC_DECO_FARM";
	public const string T_ITEM_DESC_DECO_PIRATE = "T_ITEM_DESC_DECO_PIRATE";
	public const string T_ITEM_DESC_DECO_WINTER = "T_ITEM_DESC_DECO_WINTER";
	public const string T_ITEM_DESC_DRINK = "T_ITEM_DESC_DRINK";
	public const string T_ITEM_DESC_EASTER_BASKET = "T_ITEM_DESC_EASTER_BASKET";
	public const string T_ITEM_DESC_EASTER_BUSH = "T_ITEM_DESC_EASTER_BUSH";
	public const string T_ITEM_DESC_EASTER_HEAD = "T_ITEM_DESC_EASTER_HEAD";
	public const string T_ITEM_DESC_FABERGE_EGG = "T_ITEM_DESC_FABERGE_EGG";
	public const string T_ITEM_DESC_FLOWERS = "T_ITEM_DESC_FLOWERS";
	public const string T_ITEM_DESC_FOOD = "T_ITEM_DESC_FOOD";
	public const string T_ITEM_DESC_FOUNTAIN_OF_YOUTH = "T_ITEM_DESC_FOUNTAIN_OF_YOUTH";
	public const string T_ITEM_DESC_GOBLET = "T_ITEM_DESC_GOBLET";
	public const string T_ITEM_DESC_GRASS = "T_ITEM_DESC_GRASS";
	/// <summary>
	/// HEADGEAR is used only as a description suffix; no T_ITEM_NAME_HEADGEAR exists.
	/// </summary>
	public const string T_ITEM_DESC_HEADGEAR = "T_ITEM_DESC_HEADGEAR";
	public const string T_ITEM_DESC_HERBS = "T_ITEM_DESC_HERBS";
	public const string T_ITEM_DESC_HOT_WATER_BOTTLE = "T_ITEM_DESC_HOT_WATER_BOTTLE";
	public const string T_ITEM_DESC_INJECTION = "T_ITEM_DESC_INJECTION";
	public const string T_ITEM_DESC_JUMP = "T_ITEM_DESC_JUMP";
	public const string T_ITEM_DESC_NEW_SHEEP = "T_ITEM_DESC_NEW_SHEEP";
	public const string T_ITEM_DESC_NO_HAT = "T_ITEM_DESC_NO_HAT";
	public const string T_ITEM_DESC_OVEN = "T_ITEM_DESC_OVEN";
	public const string T_ITEM_DESC_PARROT = "T_ITEM_DESC_PARROT";
	public const string T_ITEM_DESC_PERFUME = "T_ITEM_DESC_PERFUME";
	public const string T_ITEM_DESC_SCISSORS = "T_ITEM_DESC_SCISSORS";
	public const string T_ITEM_DESC_SEESAW = "T_ITEM_DESC_SEESAW";
	public const string T_ITEM_DESC_SHEEP_COLOR = "T_ITEM_DESC_SHEEP_COLOR";
	public const string T_ITEM_DESC_SLED = "T_ITEM_DESC_SLED";
	public const string T_ITEM_DESC_SWING = "T_ITEM_DESC_SWING";
	public const string T_ITEM_DESC_TRADE_SHEEP = "T_ITEM_DESC_TRADE_SHEEP";
	public const string T_ITEM_DESC_TRAMPOLINE = "T_ITEM_DESC_TRAMPOLINE";
	public const string T_ITEM_DESC_TREE = "T_ITEM_DESC_TREE";
	public const string T_ITEM_DESC_WATERING_CAN = "T_ITEM_DESC_WATERING_CAN";
	public const string T_ITEM_DESC_WELL = "T_ITEM_DESC_WELL";
	/// <summary>
	/// Item names are unnumbered except FEMALE_HAT (_01 to _06) and SADDLE_2, so most lookups need
	/// the exact suffix.
	/// </summary>
	public const string T_ITEM_NAME_ANCHOR = "T_ITEM_NAME_ANCHOR";
	public const string T_ITEM_NAME_APPLE = "T_ITEM_NAME_APPLE";
	public const string T_ITEM_NAME_APPLE_TREE_SEEDLING = "T_ITEM_NAME_APPLE_TREE_SEEDLING";
	public const string T_ITEM_NAME_AXE = "T_ITEM_NAME_AXE";
	public const string T_ITEM_NAME_BANANA = "T_ITEM_NAME_BANANA";
	public const string T_ITEM_NAME_BANANA_TREE_SEEDLING = "T_ITEM_NAME_BANANA_TREE_SEEDLING";
	public const string T_ITEM_NAME_BARREL = "T_ITEM_NAME_BARREL";
	public const string T_ITEM_NAME_BARROW = "T_ITEM_NAME_BARROW";
	public const string T_ITEM_NAME_BASEBALL_CAP = "T_ITEM_NAME_BASEBALL_CAP";
	public const string T_ITEM_NAME_BERET = "T_ITEM_NAME_BERET";
	public const string T_ITEM_NAME_BIRDHOUSE = "T_ITEM_NAME_BIRDHOUSE";
	public const string T_ITEM_NAME_BLACKBERRY = "T_ITEM_NAME_BLACKBERRY";
	public const string T_ITEM_NAME_BLACKBERRY_BUSH = "T_ITEM_NAME_BLACKBERRY_BUSH";
	public const string T_ITEM_NAME_BOTTLE = "T_ITEM_NAME_BOTTLE";
	public const string T_ITEM_NAME_BOTTLES = "T_ITEM_NAME_BOTTLES";
	public const string T_ITEM_NAME_BROKEN_BARREL = "T_ITEM_NAME_BROKEN_BARREL";
	public const string T_ITEM_NAME_BROKEN_WHEEL = "T_ITEM_NAME_BROKEN_WHEEL";
	public const string T_ITEM_NAME_CACTUS = "T_ITEM_NAME_CACTUS";
	public const string T_ITEM_NAME_CAMPFIRE = "T_ITEM_NAME_CAMPFIRE";
	public const string T_ITEM_NAME_CHINESE_HAT = "T_ITEM_NAME_CHINESE_HAT";
	public const string T_ITEM_NAME_COFFEE = "T_ITEM_NAME_COFFEE";
	public const string T_ITEM_NAME_CONIFER = "T_ITEM_NAME_CONIFER";
	public const string T_ITEM_NAME_COWBOY_HAT = "T_ITEM_NAME_COWBOY_HAT";
	public const string T_ITEM_NAME_EARMUFFS = "T_ITEM_NAME_EARMUFFS";
	public const string T_ITEM_NAME_EASTER_BASKET = "T_ITEM_NAME_EASTER_BASKET";
	public const string T_ITEM_NAME_EASTER_BUSH = "T_ITEM_NAME_EASTER_BUSH";
	public const string T_ITEM_NAME_EASTER_HEAD = "T_ITEM_NAME_EASTER_HEAD";
	public const string T_ITEM_NAME_FABERGE_EGG = "T_ITEM_NAME_FABERGE_EGG";
	public const string T_ITEM_NAME_FEATHER_HAT = "T_ITEM_NAME_FEATHER_HAT";
	/// <summary>
	/// FEMALE_HAT runs _01 to _06 with two-digit padding.
	/// </summary>
	public const string T_ITEM_NAME_FEMALE_HAT_01 = "T_ITEM_NAME_FEMALE_HAT_01";
	public const string T_ITEM_NAME_FEMALE_HAT_02 = "T_ITEM_NAME_FEMALE_HAT_02";
	public const string T_ITEM_NAME_FEMALE_HAT_03 = "T_ITEM_NAME_FEMALE_HAT_03";
	public const string T_ITEM_NAME_FEMALE_HAT_04 = "T_ITEM_NAME_FEMALE_HAT_04";
	public const string T_ITEM_NAME_FEMALE_HAT_05 = "T_ITEM_NAME_FEMALE_HAT_05";
	public const string T_ITEM_NAME_FEMALE_HAT_06 = "T_ITEM_NAME_FEMALE_HAT_06";
	public const string T_ITEM_NAME_FENCE = "T_ITEM_NAME_FENCE";
	public const string T_ITEM_NAME_FIGUREHEAD = "T_ITEM_NAME_FIGUREHEAD";
	public const string T_ITEM_NAME_FISH_TRAP = "T_ITEM_NAME_FISH_TRAP";
	public const string T_ITEM_NAME_FLOPPY_HAT = "T_ITEM_NAME_FLOPPY_HAT";
	public const string T_ITEM_NAME_FLOWERS = "T_ITEM_NAME_FLOWERS";
	public const string T_ITEM_NAME_FOOTBALL_HELMET = "T_ITEM_NAME_FOOTBALL_HELMET";
	public const string T_ITEM_NAME_FOUNTAIN_OF_YOUTH = "T_ITEM_NAME_FOUNTAIN_OF_YOUTH";
	public const string T_ITEM_NAME_FUR_HAT = "T_ITEM_NAME_FUR_HAT";
	public const string T_ITEM_NAME_GOBLET = "T_ITEM_NAME_GOBLET";
	public const string T_ITEM_NAME_GOLD = "T_ITEM_NAME_GOLD";
	public const string T_ITEM_NAME_GRASS = "T_ITEM_NAME_GRASS";
	/// <summary>
	/// These two hats put HAT_ before the name, while most hats put _HAT after it, as in
	/// COWBOY_HAT; one pattern does not reach both forms.
	/// </summary>
	public const string T_ITEM_NAME_HAT_BUNNY_EARS = "T_ITEM_NAME_HAT_BUNNY_EARS";
	public const string T_ITEM_NAME_HAT_EASTER_BONNET = "T_ITEM_NAME_HAT_EASTER_BONNET";
	public const string T_ITEM_NAME_HERBS = "T_ITEM_NAME_HERBS";
	public const string T_ITEM_NAME_HEYLEVERS = "T_ITEM_NAME_HEYLEVERS";
	public const string T_ITEM_NAME_HOT_WATER_BOTTLE = "T_ITEM_NAME_HOT_WATER_BOTTLE";
	public const string T_ITEM_NAME_ICE_SCULPTURE = "T_ITEM_NAME_ICE_SCULPTURE";
	public const string T_ITEM_NAME_ILLUMINATED_SHEEP = "T_ITEM_NAME_ILLUMINATED_SHEEP";
	public const string T_ITEM_NAME_INJECTION = "T_ITEM_NAME_INJECTION";
	public const string T_ITEM_NAME_JUMP = "T_ITEM_NAME_JUMP";
	public const string T_ITEM_NAME_LAMP = "T_ITEM_NAME_LAMP";
	public const string T_ITEM_NAME_LEATHER = "T_ITEM_NAME_LEATHER";
	public const string T_ITEM_NAME_MILK_BOTTLE = "T_ITEM_NAME_MILK_BOTTLE";
	public const string T_ITEM_NAME_NEW_SHEEP = "T_ITEM_NAME_NEW_SHEEP";
	public const string T_ITEM_NAME_NO_HAT = "T_ITEM_NAME_NO_HAT";
	public const string T_ITEM_NAME_OVEN = "T_ITEM_NAME_OVEN";
	public const string T_ITEM_NAME_PARROT = "T_ITEM_NAME_PARROT";
	public const string T_ITEM_NAME_PERFUME = "T_ITEM_NAME_PERFUME";
	public const string T_ITEM_NAME_PINWHEEL = "T_ITEM_NAME_PINWHEEL";
	public const string T_ITEM_NAME_PIRATE_HAT = "T_ITEM_NAME_PIRATE_HAT";
	public const string T_ITEM_NAME_RAIL = "T_ITEM_NAME_RAIL";
	public const string T_ITEM_NAME_SABER = "T_ITEM_NAME_SABER";
	/// <summary>
	/// SADDLE_2 uses an unpadded digit, and the plain SADDLE key acts as the first of the pair
	/// without any _1.
	/// </summary>
	public const string T_ITEM_NAME_SADDLE = "T_ITEM_NAME_SADDLE";
	public const string T_ITEM_NAME_SADDLE_2 = "T_ITEM_NAME_SADDLE_2";
	public const string T_ITEM_NAME_SANTA_HAT = "T_ITEM_NAME_SANTA_HAT";
	public const string T_ITEM_NAME_SCARECROW = "T_ITEM_NAME_SCARECROW";
	public const string T_ITEM_NAME_SCARF_HAT = "T_ITEM_NAME_SCARF_HAT";
	public const string T_ITEM_NAME_SCISSORS = "T_ITEM_NAME_SCISSORS";
	public const string T_ITEM_NAME_SEESAW = "T_ITEM_NAME_SEESAW";
	/// <summary>
	/// The plain SHEEP_COLOR key is followed by 17 colour variants, BEIGE to YELLOW; the base key
	/// holds no colour of its own.
	/// </summary>
	public const string T_ITEM_NAME_SHEEP_COLOR = "T_ITEM_NAME_SHEEP_COLOR";
	public const string T_ITEM_NAME_SHEEP_COLOR_BEIGE = "T_ITEM_NAME_SHEEP_COLOR_BEIGE";
	public const string T_ITEM_NAME_SHEEP_COLOR_BLACK = "T_ITEM_NAME_SHEEP_COLOR_BLACK";
	public const string T_ITEM_NAME_SHEEP_COLOR_BLUE = "T_ITEM_NAME_SHEEP_COLOR_BLUE";
	public const string T_ITEM_NAME_SHEEP_COLOR_BRIGHT_BLUE = "T_ITEM_NAME_SHEEP_COLOR_BRIGHT_BLUE";
	public const string T_ITEM_NAME_SHEEP_COLOR_BRIGHT_BROWN = "T_ITEM_NAME_SHEEP_COLOR_BRIGHT_BROWN";
	public const string T_ITEM_NAME_SHEEP_COLOR_BRIGHT_GREEN = "T_ITEM_NAME_SHEEP_COLOR_BRIGHT_GREEN";
	public const string T_ITEM_NAME_SHEEP_COLOR_BRIGHT_GREY = "T_ITEM_NAME_SHEEP_COLOR_BRIGHT_GREY";
	public const string T_ITEM_NAME_SHEEP_COLOR_BRIGHT_ORANGE = "T_ITEM_NAME_SHEEP_COLOR_BRIGHT_ORANGE";
	public const string T_ITEM_NAME_SHEEP_COLOR_DARK_BLUE = "T_ITEM_NAME_SHEEP_COLOR_DARK_BLUE";
	public const string T_ITEM_NAME_SHEEP_COLOR_DARK_BROWN = "T_ITEM_NAME_SHEEP_COLOR_DARK_BROWN";
	public const string T_ITEM_NAME_SHEEP_COLOR_DARK_RED = "T_ITEM_NAME_SHEEP_COLOR_DARK_RED";
	public const string T_ITEM_NAME_SHEEP_COLOR_GREY = "T_ITEM_NAME_SHEEP_COLOR_GREY";
	public const string T_ITEM_NAME_SHEEP_COLOR_PINK = "T_ITEM_NAME_SHEEP_COLOR_PINK";
	public const string T_ITEM_NAME_SHEEP_COLOR_PURPLE = "T_ITEM_NAME_SHEEP_COLOR_PURPLE";
	public const string T_ITEM_NAME_SHEEP_COLOR_TURQUOIS = "T_ITEM_NAME_SHEEP_COLOR_TURQUOIS";
	public const string T_ITEM_NAME_SHEEP_COLOR_WHITE = "T_ITEM_NAME_SHEEP_COLOR_WHITE";
	public const string T_ITEM_NAME_SHEEP_COLOR_YELLOW = "T_ITEM_NAME_SHEEP_COLOR_YELLOW";
	public const string T_ITEM_NAME_SHEPHERD_HAT = "T_ITEM_NAME_SHEPHERD_HAT";
	public const string T_ITEM_NAME_SHIP_IN_A_BOTTLE = "T_ITEM_NAME_SHIP_IN_A_BOTTLE";
	public const string T_ITEM_NAME_SINGING_SANTA = "T_ITEM_NAME_SINGING_SANTA";
	public const string T_ITEM_NAME_SKELETON = "T_ITEM_NAME_SKELETON";
	public const string T_ITEM_NAME_SKI = "T_ITEM_NAME_SKI";
	public const string T_ITEM_NAME_SKULL = "T_ITEM_NAME_SKULL";
	public const string T_ITEM_NAME_SLED = "T_ITEM_NAME_SLED";
	public const string T_ITEM_NAME_SOLDIER_HAT = "T_ITEM_NAME_SOLDIER_HAT";
	public const string T_ITEM_NAME_SOMBRERO = "T_ITEM_NAME_SOMBRERO";
	public const string T_ITEM_NAME_STAKE = "T_ITEM_NAME_STAKE";
	public const string T_ITEM_NAME_STEERING_WHEEL = "T_ITEM_NAME_STEERING_WHEEL";
	public const string T_ITEM_NAME_STONE = "T_ITEM_NAME_STONE";
	public const string T_ITEM_NAME_STREET_LAMP = "T_ITEM_NAME_STREET_LAMP";
	public const string T_ITEM_NAME_SWING = "T_ITEM_NAME_SWING";
	public const string T_ITEM_NAME_TOP_HAT = "T_ITEM_NAME_TOP_HAT";
	public const string T_ITEM_NAME_TRADE_SHEEP = "T_ITEM_NAME_TRADE_SHEEP";
	public const string T_ITEM_NAME_TRAMPOLINE = "T_ITEM_NAME_TRAMPOLINE";
	public const string T_ITEM_NAME_TREASURE = "T_ITEM_NAME_TREASURE";
	public const string T_ITEM_NAME_TREE = "T_ITEM_NAME_TREE";
	public const string T_ITEM_NAME_VIKING_HELMET = "T_ITEM_NAME_VIKING_HELMET";
	public const string T_ITEM_NAME_WATERING_CAN = "T_ITEM_NAME_WATERING_CAN";
	public const string T_ITEM_NAME_WATER_BUCKET = "T_ITEM_NAME_WATER_BUCKET";
	public const string T_ITEM_NAME_WELL = "T_ITEM_NAME_WELL";
	public const string T_ITEM_NAME_WOOLLEN_CAP = "T_ITEM_NAME_WOOLLEN_CAP";
	/// <summary>
	/// Six UNLOCK_BY keys: ADVENTURE, LEVEL, PASTURE, REWARD, SCENARIO and TUTORIAL.
	/// </summary>
	public const string T_ITEM_UNLOCK_BY_ADVENTURE = "T_ITEM_UNLOCK_BY_ADVENTURE";
	public const string T_ITEM_UNLOCK_BY_LEVEL = "T_ITEM_UNLOCK_BY_LEVEL";
	public const string T_ITEM_UNLOCK_BY_PASTURE = "T_ITEM_UNLOCK_BY_PASTURE";
	public const string T_ITEM_UNLOCK_BY_REWARD = "T_ITEM_UNLOCK_BY_REWARD";
	public const string T_ITEM_UNLOCK_BY_SCENARIO = "T_ITEM_UNLOCK_BY_SCENARIO";
	public const string T_ITEM_UNLOCK_BY_TUTORIAL = "T_ITEM_UNLOCK_BY_TUTORIAL";
	/// <summary>
	/// This pair uses CONTENT and TITLE rather than TEXT and TITLE.
	/// </summary>
	public const string T_LEAVE_GAME_POPUP_CONTENT = "T_LEAVE_GAME_POPUP_CONTENT";
	public const string T_LEAVE_GAME_POPUP_TITLE = "T_LEAVE_GAME_POPUP_TITLE";
	/// <summary>
	/// LEVELUP here has no underscore between the words, unlike T_ADVENTURE_LEVEL_UP.
	/// </summary>
	public const string T_LEVELUP_ITEMS = "T_LEVELUP_ITEMS";
	public const string T_LEVELUP_TITLE = "T_LEVELUP_TITLE";
	/// <summary>
	/// The bare LOADING key is separate from the thirteen numbered hints after it, which run _01 to
	/// _13.
	/// </summary>
	public const string T_LOADING = "T_LOADING";
	public const string T_LOADING_HINT_01 = "T_LOADING_HINT_01";
	public const string T_LOADING_HINT_02 = "T_LOADING_HINT_02";
	public const string T_LOADING_HINT_03 = "T_LOADING_HINT_03";
	public const string T_LOADING_HINT_04 = "T_LOADING_HINT_04";
	public const string T_LOADING_HINT_05 = "T_LOADING_HINT_05";
	public const string T_LOADING_HINT_06 = "T_LOADING_HINT_06";
	public const string T_LOADING_HINT_07 = "T_LOADING_HINT_07";
	public const string T_LOADING_HINT_08 = "T_LOADING_HINT_08";
	public const string T_LOADING_HINT_09 = "T_LOADING_HINT_09";
	public const string T_LOADING_HINT_10 = "T_LOADING_HINT_10";
	public const string T_LOADING_HINT_11 = "T_LOADING_HINT_11";
	public const string T_LOADING_HINT_12 = "T_LOADING_HINT_12";
	public const string T_LOADING_HINT_13 = "T_LOADING_HINT_13";
	public const string T_MARKETING_DESCRIPTION = "T_MARKETING_DESCRIPTION";
	public const string T_MARKETING_FEATURES = "T_MARKETING_FEATURES";
	/// <summary>
	/// MESSAGE holds two controller keys, the GEM and GEMS pair, and RESOURCE_STORAGE_FULL with its
	/// _TEXT companion.
	/// </summary>
	public const string T_MESSAGE_CONTROLLER_CONNECTED = "T_MESSAGE_CONTROLLER_CONNECTED";
	public const string T_MESSAGE_CONTROLLER_DISCONNECTED = "T_MESSAGE_CONTROLLER_DISCONNECTED";
	public const string T_MESSAGE_GEM = "T_MESSAGE_GEM";
	public const string T_MESSAGE_GEMS = "T_MESSAGE_GEMS";
	public const string T_MESSAGE_RESOURCE_STORAGE_FULL = "T_MESSAGE_RESOURCE_STORAGE_FULL";
	public const string T_MESSAGE_RESOURCE_STORAGE_FULL_TEXT = "T_MESSAGE_RESOURCE_STORAGE_FULL_TEXT";
	/// <summary>
	/// MORE_GAMES and MORE_GAMES_ASCII are two values; the suffix alone marks the second.
	/// </summary>
	public const string T_MORE_GAMES = "T_MORE_GAMES";
	public const string T_MORE_GAMES_ASCII = "T_MORE_GAMES_ASCII";
	/// <summary>
	/// NAME_FEMALE runs _01 to _50, fifty entries; the two-digit format allows at most 99 before a
	/// third digit would change the sort order.
	/// </summary>
	public const string T_NAME_FEMALE_01 = "T_NAME_FEMALE_01";
	public const string T_NAME_FEMALE_02 = "T_NAME_FEMALE_02";
	public const string T_NAME_FEMALE_03 = "T_NAME_FEMALE_03";
	public const string T_NAME_FEMALE_04 = "T_NAME_FEMALE_04";
	public const string T_NAME_FEMALE_05 = "T_NAME_FEMALE_05";
	public const string T_NAME_FEMALE_06 = "T_NAME_FEMALE_06";
	public const string T_NAME_FEMALE_07 = "T_NAME_FEMALE_07";
	public const string T_NAME_FEMALE_08 = "T_NAME_FEMALE_08";
	public const string T_NAME_FEMALE_09 = "T_NAME_FEMALE_09";
	public const string T_NAME_FEMALE_10 = "T_NAME_FEMALE_10";
	public const string T_NAME_FEMALE_11 = "T_NAME_FEMALE_11";
	public const string T_NAME_FEMALE_12 = "T_NAME_FEMALE_12";
	public const string T_NAME_FEMALE_13 = "T_NAME_FEMALE_13";
	public const string T_NAME_FEMALE_14 = "T_NAME_FEMALE_14";
	public const string T_NAME_FEMALE_15 = "T_NAME_FEMALE_15";
	public const string T_NAME_FEMALE_16 = "T_NAME_FEMALE_16";
	public const string T_NAME_FEMALE_17 = "T_NAME_FEMALE_17";
	public const string T_NAME_FEMALE_18 = "T_NAME_FEMALE_18";
	public const string T_NAME_FEMALE_19 = "T_NAME_FEMALE_19";
	public const string T_NAME_FEMALE_20 = "T_NAME_FEMALE_20";
	public const string T_NAME_FEMALE_21 = "T_NAME_FEMALE_21";
	public const string T_NAME_FEMALE_22 = "T_NAME_FEMALE_22";
	public const string T_NAME_FEMALE_23 = "T_NAME_FEMALE_23";
	public const string T_NAME_FEMALE_24 = "T_NAME_FEMALE_24";
	public const string T_NAME_FEMALE_25 = "T_NAME_FEMALE_25";
	public const string T_NAME_FEMALE_26 = "T_NAME_FEMALE_26";
	public const string T_NAME_FEMALE_27 = "T_NAME_FEMALE_27";
	public const string T_NAME_FEMALE_28 = "T_NAME_FEMALE_28";
	public const string T_NAME_FEMALE_29 = "T_NAME_FEMALE_29";
	public const string T_NAME_FEMALE_30 = "T_NAME_FEMALE_30";
	public const string T_NAME_FEMALE_31 = "T_NAME_FEMALE_31";
	public const string T_NAME_FEMALE_32 = "T_NAME_FEMALE_32";
	public const string T_NAME_FEMALE_33 = "T_NAME_FEMALE_33";
	public const string T_NAME_FEMALE_34 = "T_NAME_FEMALE_34";
	public const string T_NAME_FEMALE_35 = "T_NAME_FEMALE_35";
	public const string T_NAME_FEMALE_36 = "T_NAME_FEMALE_36";
	public const string T_NAME_FEMALE_37 = "T_NAME_FEMALE_37";
	public const string T_NAME_FEMALE_38 = "T_NAME_FEMALE_38";
	public const string T_NAME_FEMALE_39 = "T_NAME_FEMALE_39";
	public const string T_NAME_FEMALE_40 = "T_NAME_FEMALE_40";
	public const string T_NAME_FEMALE_41 = "T_NAME_FEMALE_41";
	public const string T_NAME_FEMALE_42 = "T_NAME_FEMALE_42";
	public const string T_NAME_FEMALE_43 = "T_NAME_FEMALE_43";
	public const string T_NAME_FEMALE_44 = "T_NAME_FEMALE_44";
	public const string T_NAME_FEMALE_45 = "T_NAME_FEMALE_45";
	public const string T_NAME_FEMALE_46 = "T_NAME_FEMALE_46";
	public const string T_NAME_FEMALE_47 = "T_NAME_FEMALE_47";
	public const string T_NAME_FEMALE_48 = "T_NAME_FEMALE_48";
	public const string T_NAME_FEMALE_49 = "T_NAME_FEMALE_49";
	public const string T_NAME_FEMALE_50 = "T_NAME_FEMALE_50";
	/// <summary>
	/// NAME_MALE also runs _01 to _50, so for any n from 1 to 50 both T_NAME_FEMALE_n and
	/// T_NAME_MALE_n exist with the same padding, and n = 51 exists in neither.
	/// </summary>
	public const string T_NAME_MALE_01 = "T_NAME_MALE_01";
	public const string T_NAME_MALE_02 = "T_NAME_MALE_02";
	public const string T_NAME_MALE_03 = "T_NAME_MALE_03";
	public const string T_NAME_MALE_04 = "T_NAME_MALE_04";
	public const string T_NAME_MALE_05 = "T_NAME_MALE_05";
	public const string T_NAME_MALE_06 = "T_NAME_MALE_06";
	public const string T_NAME_MALE_07 = "T_NAME_MALE_07";
	public const string T_NAME_MALE_08 = "T_NAME_MALE_08";
	public const string T_NAME_MALE_09 = "T_NAME_MALE_09";
	public const string T_NAME_MALE_10 = "T_NAME_MALE_10";
	public const string T_NAME_MALE_11 = "T_NAME_MALE_11";
	public const string T_NAME_MALE_12 = "T_NAME_MALE_12";
	public const string T_NAME_MALE_13 = "T_NAME_MALE_13";
	public const string T_NAME_MALE_14 = "T_NAME_MALE_14";
	public const string T_NAME_MALE_15 = "T_NAME_MALE_15";
	public const string T_NAME_MALE_16 = "T_NAME_MALE_16";
	public const string T_NAME_MALE_17 = "T_NAME_MALE_17";
	public const string T_NAME_MALE_18 = "T_NAME_MALE_18";
	public const string T_NAME_MALE_19 = "T_NAME_MALE_19";
	public const string T_NAME_MALE_20 = "T_NAME_MALE_20";
	public const string T_NAME_MALE_21 = "T_NAME_MALE_21";
	public const string T_NAME_MALE_22 = "T_NAME_MALE_22";
	public const string T_NAME_MALE_23 = "T_NAME_MALE_23";
	public const string T_NAME_MALE_24 = "T_NAME_MALE_24";
	public const string T_NAME_MALE_25 = "T_NAME_MALE_25";
	public const string T_NAME_MALE_26 = "T_NAME_MALE_26";
	public const string T_NAME_MALE_27 = "T_NAME_MALE_27";
	public const string T_NAME_MALE_28 = "T_NAME_MALE_28";
	public const string T_NAME_MALE_29 = "T_NAME_MALE_29";
	public const string T_NAME_MALE_30 = "T_NAME_MALE_30";
	public const string T_NAME_MALE_31 = "T_NAME_MALE_31";
	public const string T_NAME_MALE_32 = "T_NAME_MALE_32";
	public const string T_NAME_MALE_33 = "T_NAME_MALE_33";
	public const string T_NAME_MALE_34 = "T_NAME_MALE_34";
	public const string T_NAME_MALE_35 = "T_NAME_MALE_35";
	public const string T_NAME_MALE_36 = "T_NAME_MALE_36";
	public const string T_NAME_MALE_37 = "T_NAME_MALE_37";
	public const string T_NAME_MALE_38 = "T_NAME_MALE_38";
	public const string T_NAME_MALE_39 = "T_NAME_MALE_39";
	public const string T_NAME_MALE_40 = "T_NAME_MALE_40";
	public const string T_NAME_MALE_41 = "T_NAME_MALE_41";
	public const string T_NAME_MALE_42 = "T_NAME_MALE_42";
	public const string T_NAME_MALE_43 = "T_NAME_MALE_43";
	public const string T_NAME_MALE_44 = "T_NAME_MALE_44";
	public const string T_NAME_MALE_45 = "T_NAME_MALE_45";
	public const string T_NAME_MALE_46 = "T_NAME_MALE_46";
	public const string T_NAME_MALE_47 = "T_NAME_MALE_47";
	public const string T_NAME_MALE_48 = "T_NAME_MALE_48";
	public const string T_NAME_MALE_49 = "T_NAME_MALE_49";
	public const string T_NAME_MALE_50 = "T_NAME_MALE_50";
	public const string T_NEWSPAGE_FAILED = "T_NEWSPAGE_FAILED";
	/// <summary>
	/// The BONUS_QUEST keys come as START and END, each with DESC and TITLE, four keys in all.
	/// </summary>
	public const string T_NOTIFICATION_BONUS_QUEST_END_DESC = "T_NOTIFICATION_BONUS_QUEST_END_DESC";
	public const string T_NOTIFICATION_BONUS_QUEST_END_TITLE = "T_NOTIFICATION_BONUS_QUEST_END_TITLE";
	public const string T_NOTIFICATION_BONUS_QUEST_START_DESC = "T_NOTIFICATION_BONUS_QUEST_START_DESC";
	public const string T_NOTIFICATION_BONUS_QUEST_START_TITLE = "T_NOTIFICATION_BONUS_QUEST_START_TITLE";
	/// <summary>
	/// DAILY_REWARD runs _01 to _03, and the WINTER variant below also runs _01 to _03, so an index
	/// of 1 to 3 is valid in both series.
	/// </summary>
	public const string T_NOTIFICATION_DAILY_REWARD_01 = "T_NOTIFICATION_DAILY_REWARD_01";
	public const string T_NOTIFICATION_DAILY_REWARD_02 = "T_NOTIFICATION_DAILY_REWARD_02";
	public const string T_NOTIFICATION_DAILY_REWARD_03 = "T_NOTIFICATION_DAILY_REWARD_03";
	public const string T_NOTIFICATION_DAILY_REWARD_WINTER_01 = "T_NOTIFICATION_DAILY_REWARD_WINTER_01";
	public const string T_NOTIFICATION_DAILY_REWARD_WINTER_02 = "T_NOTIFICATION_DAILY_REWARD_WINTER_02";
	public const string T_NOTIFICATION_DAILY_REWARD_WINTER_03 = "T_NOTIFICATION_DAILY_REWARD_WINTER_03";
	/// <summary>
	/// DESC, OFF, ON and TITLE close the NOTIFICATION group unnumbered.
	/// </summary>
	public const string T_NOTIFICATION_DESC = "T_NOTIFICATION_DESC";
	public const string T_NOTIFICATION_OFF = "T_NOTIFICATION_OFF";
	public const string T_NOTIFICATION_ON = "T_NOTIFICATION_ON";
	public const string T_NOTIFICATION_TITLE = "T_NOTIFICATION_TITLE";
	public const string T_OFFERWALL_NAME = "T_OFFERWALL_NAME";
	public const string T_OFFERWALL_TEXT = "T_OFFERWALL_TEXT";
	public const string T_OPTIONS_GFX_WARNING = "T_OPTIONS_GFX_WARNING";
	/// <summary>
	/// The seven GAMEPAD keys sit between COLD and HUNGRY only because of ordering; the remaining
	/// OVERVIEW suffixes are single words or IN_LOVE.
	/// </summary>
	public const string T_OVERVIEW_COLD = "T_OVERVIEW_COLD";
	public const string T_OVERVIEW_GAMEPAD_CANCEL = "T_OVERVIEW_GAMEPAD_CANCEL";
	public const string T_OVERVIEW_GAMEPAD_CONFIRM = "T_OVERVIEW_GAMEPAD_CONFIRM";
	public const string T_OVERVIEW_GAMEPAD_MOVE_CAMERA = "T_OVERVIEW_GAMEPAD_MOVE_CAMERA";
	public const string T_OVERVIEW_GAMEPAD_MOVE_CURSOR = "T_OVERVIEW_GAMEPAD_MOVE_CURSOR";
	public const string T_OVERVIEW_GAMEPAD_RESOURCES = "T_OVERVIEW_GAMEPAD_RESOURCES";
	public const string T_OVERVIEW_GAMEPAD_SCREENSHOT = "T_OVERVIEW_GAMEPAD_SCREENSHOT";
	public const string T_OVERVIEW_GAMEPAD_TRUNK = "T_OVERVIEW_GAMEPAD_TRUNK";
	public const string T_OVERVIEW_HUNGRY = "T_OVERVIEW_HUNGRY";
	public const string T_OVERVIEW_INJURED = "T_OVERVIEW_INJURED";
	/// <summary>
	/// IN_LOVE comes after INJURED because 'J' sorts before '_'.
	/// </summary>
	public const string T_OVERVIEW_IN_LOVE = "T_OVERVIEW_IN_LOVE";
	public const string T_OVERVIEW_PLAYFUL = "T_OVERVIEW_PLAYFUL";
	public const string T_OVERVIEW_THIRSTY = "T_OVERVIEW_THIRSTY";
	public const string T_OVERVIEW_TIRED = "T_OVERVIEW_TIRED";
	public const string T_PLEASE_WAIT_TEXT = "T_PLEASE_WAIT_TEXT";
	/// <summary>
	/// The POPUP group holds 20 keys, from BUY_INSTANTLY_TEXT to SKIP_COOLDOWN_MIN.
	/// </summary>
	public const string T_POPUP_BUY_INSTANTLY_TEXT = "T_POPUP_BUY_INSTANTLY_TEXT";
	public const string T_POPUP_BUY_INSTANTLY_TITLE = "T_POPUP_BUY_INSTANTLY_TITLE";
	public const string T_POPUP_DELETE_OBJECT = "T_POPUP_DELETE_OBJECT";
	/// <summary>
	/// FLOCK_SIZE_MAX has TEXT, TEXT_MORE and TITLE; TEXT_MORE is a separate key, not an extension
	/// added to TEXT.
	/// </summary>
	public const string T_POPUP_FLOCK_SIZE_MAX_TEXT = "T_POPUP_FLOCK_SIZE_MAX_TEXT";
	public const string T_POPUP_FLOCK_SIZE_MAX_TEXT_MORE = "T_POPUP_FLOCK_SIZE_MAX_TEXT_MORE";
	public const string T_POPUP_FLOCK_SIZE_MAX_TITLE = "T_POPUP_FLOCK_SIZE_MAX_TITLE";
	public const string T_POPUP_INCREASE_PASTURE = "T_POPUP_INCREASE_PASTURE";
	public const string T_POPUP_LEVELS = "T_POPUP_LEVELS";
	public const string T_POPUP_NOT_ENOUGH_RESOURCES_TEXT = "T_POPUP_NOT_ENOUGH_RESOURCES_TEXT";
	public const string T_POPUP_NOT_ENOUGH_RESOURCES_TITLE = "T_POPUP_NOT_ENOUGH_RESOURCES_TITLE";
	/// <summary>
	/// PAY_WITH_GEM and PAY_WITH_GEMS are another singular and plural pair.
	/// </summary>
	public const string T_POPUP_PAY_WITH_GEM = "T_POPUP_PAY_WITH_GEM";
	public const string T_POPUP_PAY_WITH_GEMS = "T_POPUP_PAY_WITH_GEMS";
	public const string T_POPUP_PILE_UP_STOVE = "T_POPUP_PILE_UP_STOVE";
	public const string T_POPUP_PLANT_MORE = "T_POPUP_PLANT_MORE";
	/// <summary>
	/// Four REBUILD keys, CAMPFIRE, FOUNTAIN, OBJECT and STOVE; PILE_UP_STOVE above is a separate
	/// stove key.
	/// </summary>
	public const string T_POPUP_REBUILD_CAMPFIRE = "T_POPUP_REBUILD_CAMPFIRE";
	public const string T_POPUP_REBUILD_FOUNTAIN = "T_POPUP_REBUILD_FOUNTAIN";
	public const string T_POPUP_REBUILD_OBJECT = "T_POPUP_REBUILD_OBJECT";
	public const string T_POPUP_REBUILD_STOVE = "T_POPUP_REBUILD_STOVE";
	/// <summary>
	/// SKIP_COOLDOWN and SKIP_COOLDOWN_MIN are two keys.
	/// </summary>
	public const string T_POPUP_SKIP_COOLDOWN = "T_POPUP_SKIP_COOLDOWN";
	public const string T_POPUP_SKIP_COOLDOWN_MIN = "T_POPUP_SKIP_COOLDOWN_MIN";
	/// <summary>
	/// Three PRICE keys: FREE, LOCKED and STORED.
	/// </summary>
	public const string T_PRICE_FREE = "T_PRICE_FREE";
	public const string T_PRICE_LOCKED = "T_PRICE_LOCKED";
	public const string T_PRICE_STORED = "T_PRICE_STORED";
	/// <summary>
	/// EGG_HUNT has a NAME and a TEXT key, followed by the two HEADLINE keys.
	/// </summary>
	public const string T_QUESTS_EGG_HUNT_NAME = "T_QUESTS_EGG_HUNT_NAME";
	public const string T_QUESTS_EGG_HUNT_TEXT = "T_QUESTS_EGG_HUNT_TEXT";
	public const string T_QUESTS_HEADLINE_NEW = "T_QUESTS_HEADLINE_NEW";
	public const string T_QUESTS_HEADLINE_SOLVED = "T_QUESTS_HEADLINE_SOLVED";
	/// <summary>
	/// LATER and LATER_OLD are both kept, and the shorter one sorts first.
	/// </summary>
	public const string T_RATING_HEADER = "T_RATING_HEADER";
	public const string T_RATING_LATER = "T_RATING_LATER";
	public const string T_RATING_LATER_OLD = "T_RATING_LATER_OLD";
	public const string T_RATING_TEXT = "T_RATING_TEXT";
	public const string T_RATING_YES = "T_RATING_YES";
	/// <summary>
	/// REDEEM_CODE has one key per outcome, FAILED and SUCCESS.
	/// </summary>
	public const string T_REDEEM_CODE_FAILED = "T_REDEEM_CODE_FAILED";
	public const string T_REDEEM_CODE_SUCCESS = "T_REDEEM_CODE_SUCCESS";
	/// <summary>
	/// REMOVE_ADS holds seven keys; only NO and PAY have an _ANDROID variant, so HEADER, TEXT and
	/// FREE exist in one form only.
	/// </summary>
	public const string T_REMOVE_ADS_FREE = "T_REMOVE_ADS_FREE";
	public const string T_REMOVE_ADS_HEADER = "T_REMOVE_ADS_HEADER";
	public const string T_REMOVE_ADS_NO = "T_REMOVE_ADS_NO";
	public const string T_REMOVE_ADS_NO_ANDROID = "T_REMOVE_ADS_NO_ANDROID";
	public const string T_REMOVE_ADS_PAY = "T_REMOVE_ADS_PAY";
	public const string T_REMOVE_ADS_PAY_ANDROID = "T_REMOVE_ADS_PAY_ANDROID";
	public const string T_REMOVE_ADS_TEXT = "T_REMOVE_ADS_TEXT";
	public const string T_REMOVE_OBJECT_FROM_PASTURE_QUESTION = "T_REMOVE_OBJECT_FROM_PASTURE_QUESTION";
	/// <summary>
	/// RESTORE_TRANSACTIONS and its _BIG variant are separate from T_IAP_RESTORE_TRANSACTIONS_TEXT.
	/// </summary>
	public const string T_RESTORE_TRANSACTIONS = "T_RESTORE_TRANSACTIONS";
	public const string T_RESTORE_TRANSACTIONS_BIG = "T_RESTORE_TRANSACTIONS_BIG";
	/// <summary>
	/// REWARDED_VIDEO has four TEXT keys (FAILED, GEM, GEMS, SUCCESS) but three TITLE keys (FAILED,
	/// GEM, GEMS), so no T_REWARDED_VIDEO_TITLE_SUCCESS exists.
	/// </summary>
	public const string T_REWARDED_VIDEO_TEXT_FAILED = "T_REWARDED_VIDEO_TEXT_FAILED";
	public const string T_REWARDED_VIDEO_TEXT_GEM = "T_REWARDED_VIDEO_TEXT_GEM";
	public const string T_REWARDED_VIDEO_TEXT_GEMS = "T_REWARDED_VIDEO_TEXT_GEMS";
	public const string T_REWARDED_VIDEO_TEXT_SUCCESS = "T_REWARDED_VIDEO_TEXT_SUCCESS";
	public const string T_REWARDED_VIDEO_TITLE_FAILED = "T_REWARDED_VIDEO_TITLE_FAILED";
	public const string T_REWARDED_VIDEO_TITLE_GEM = "T_REWARDED_VIDEO_TITLE_GEM";
	public const string T_REWARDED_VIDEO_TITLE_GEMS = "T_REWARDED_VIDEO_TITLE_GEMS";
	public const string T_SAMSUNG_REWARDS_POPUP_TEXT_02 = "T_SAMSUNG_REWARDS_POPUP_TEXT_02";
	/// <summary>
	/// The SCENARIO group has four place suffixes, COWBOY, FARM, PIRATE and WINTER, plus LOCKED,
	/// NEW, POPUP_QUESTION (and its DISCOUNT form) and TITLE.
	/// </summary>
	public const string T_SCENARIO_COWBOY = "T_SCENARIO_COWBOY";
	public const string T_SCENARIO_FARM = "T_SCENARIO_FARM";
	public const string T_SCENARIO_LOCKED = "T_SCENARIO_LOCKED";
	public const string T_SCENARIO_NEW = "T_SCENARIO_NEW";
	public const string T_SCENARIO_PIRATE = "T_SCENARIO_PIRATE";
	public const string T_SCENARIO_POPUP_QUESTION = "T_SCENARIO_POPUP_QUESTION";
	public const string T_SCENARIO_POPUP_QUESTION_DISCOUNT = "T_SCENARIO_POPUP_QUESTION_DISCOUNT";
	public const string T_SCENARIO_TITLE = "T_SCENARIO_TITLE";
	public const string T_SCENARIO_WINTER = "T_SCENARIO_WINTER";
	public const string T_SETTINGS_TITLE = "T_SETTINGS_TITLE";
	/// <summary>
	/// SHOP titles use GEMS, HAPPYSTARS, PETALS, WOOD and WOOL, while the STORAGE titles further
	/// down use GEMS, PETAL, STARS, WOOD and WOOL, so only three suffixes match one for one.
	/// </summary>
	public const string T_SHOP_GEMS_TITLE = "T_SHOP_GEMS_TITLE";
	public const string T_SHOP_HAPPYSTARS_TITLE = "T_SHOP_HAPPYSTARS_TITLE";
	public const string T_SHOP_PETALS_TITLE = "T_SHOP_PETALS_TITLE";
	/// <summary>
	/// TEASER_1 and TEASER_2 use an unpadded digit.
	/// </summary>
	public const string T_SHOP_TEASER_1 = "T_SHOP_TEASER_1";
	public const string T_SHOP_TEASER_2 = "T_SHOP_TEASER_2";
	public const string T_SHOP_WOOD_TITLE = "T_SHOP_WOOD_TITLE";
	public const string T_SHOP_WOOL_TITLE = "T_SHOP_WOOL_TITLE";
	public const string T_SKIP_CHALLENGE = "T_SKIP_CHALLENGE";
	/// <summary>
	/// Nineteen STATISTICS keys, COLLECTED_BALLS_OF_WOOL to TITLE; the death counts use four
	/// different wordings (DEATH_BY_, DIED_OF_, FROZEN_TO_, STARVED_TO_).
	/// </summary>
	public const string T_STATISTICS_COLLECTED_BALLS_OF_WOOL = "T_STATISTICS_COLLECTED_BALLS_OF_WOOL";
	public const string T_STATISTICS_COLLECTED_FLOWER_PETALS = "T_STATISTICS_COLLECTED_FLOWER_PETALS";
	public const string T_STATISTICS_COLLECTED_GEMS = "T_STATISTICS_COLLECTED_GEMS";
	public const string T_STATISTICS_COLLECTED_HAPPY_STARS = "T_STATISTICS_COLLECTED_HAPPY_STARS";
	public const string T_STATISTICS_COLLECTED_WOOD = "T_STATISTICS_COLLECTED_WOOD";
	public const string T_STATISTICS_DAYS_PLAYED = "T_STATISTICS_DAYS_PLAYED";
	public const string T_STATISTICS_DEATH_BY_LIGHTNING = "T_STATISTICS_DEATH_BY_LIGHTNING";
	public const string T_STATISTICS_DEATH_BY_POISON = "T_STATISTICS_DEATH_BY_POISON";
	public const string T_STATISTICS_DIED_OF_THIRST = "T_STATISTICS_DIED_OF_THIRST";
	public const string T_STATISTICS_EXPERIENCE = "T_STATISTICS_EXPERIENCE";
	public const string T_STATISTICS_FROZEN_TO_DEATH = "T_STATISTICS_FROZEN_TO_DEATH";
	public const string T_STATISTICS_LONGEST_CHAIN_LIGHTNING = "T_STATISTICS_LONGEST_CHAIN_LIGHTNING";
	/// <summary>
	/// OLDEST_LIVING_SHEEP and OLDEST_SHEEP are separate keys; LIVING sorts first as 'L' precedes
	/// 'S'.
	/// </summary>
	public const string T_STATISTICS_OLDEST_LIVING_SHEEP = "T_STATISTICS_OLDEST_LIVING_SHEEP";
	public const string T_STATISTICS_OLDEST_SHEEP = "T_STATISTICS_OLDEST_SHEEP";
	public const string T_STATISTICS_SHEEP_DEATHS = "T_STATISTICS_SHEEP_DEATHS";
	public const string T_STATISTICS_SOLVED_BONUS_QUESTS = "T_STATISTICS_SOLVED_BONUS_QUESTS";
	public const string T_STATISTICS_SOLVED_QUESTS = "T_STATISTICS_SOLVED_QUESTS";
	public const string T_STATISTICS_STARVED_TO_DEATH = "T_STATISTICS_STARVED_TO_DEATH";
	public const string T_STATISTICS_TITLE = "T_STATISTICS_TITLE";
	public const string T_STORAGE_GEMS_TITLE = "T_STORAGE_GEMS_TITLE";
	public const string T_STORAGE_PETAL_TITLE = "T_STORAGE_PETAL_TITLE";
	public const string T_STORAGE_STARS_TITLE = "T_STORAGE_STARS_TITLE";
	/// <summary>
	/// STORAGE_UPGRADE and T_UPGRADE_STORAGE further down hold the same two words in opposite order
	/// and are different keys.
	/// </summary>
	public const string T_STORAGE_UPGRADE = "T_STORAGE_UPGRADE";
	public const string T_STORAGE_WOOD_TITLE = "T_STORAGE_WOOD_TITLE";
	public const string T_STORAGE_WOOL_TITLE = "T_STORAGE_WOOL_TITLE";
	/// <summary>
	/// Each TOMBSTONE gender has a base key plus _MULTIPLE and _SECOND, three per gender, with
	/// HEADLINE between the two sets.
	/// </summary>
	public const string T_TOMBSTONE_FEMALE = "T_TOMBSTONE_FEMALE";
	public const string T_TOMBSTONE_FEMALE_MULTIPLE = "T_TOMBSTONE_FEMALE_MULTIPLE";
	public const string T_TOMBSTONE_FEMALE_SECOND = "T_TOMBSTONE_FEMALE_SECOND";
	public const string T_TOMBSTONE_HEADLINE = "T_TOMBSTONE_HEADLINE";
	public const string T_TOMBSTONE_MALE = "T_TOMBSTONE_MALE";
	public const string T_TOMBSTONE_MALE_MULTIPLE = "T_TOMBSTONE_MALE_MULTIPLE";
	public const string T_TOMBSTONE_MALE_SECOND = "T_TOMBSTONE_MALE_SECOND";
	public const string T_TOO_MANY_SHEEP = "T_TOO_MANY_SHEEP";
	/// <summary>
	/// The TUTORIAL group holds 87 keys; most series are numbered from _01, but several topics,
	/// such as BALLOONS, GAMEPAD and WELL, have one unnumbered key.
	/// </summary>
	public const string T_TUTORIAL_BALLOONS = "T_TUTORIAL_BALLOONS";
	/// <summary>
	/// The _01_NIGHT and _01_WOOD variants sort between _01 and _02, since after the shared "_01"
	/// the next character '_' follows end-of-string but precedes the '2' of _02... so _01 itself
	/// comes first, then its variants, then _02 to _04.
	/// </summary>
	public const string T_TUTORIAL_CAMPFIRE_01 = "T_TUTORIAL_CAMPFIRE_01";
	public const string T_TUTORIAL_CAMPFIRE_01_NIGHT = "T_TUTORIAL_CAMPFIRE_01_NIGHT";
	public const string T_TUTORIAL_CAMPFIRE_01_WOOD = "T_TUTORIAL_CAMPFIRE_01_WOOD";
	public const string T_TUTORIAL_CAMPFIRE_02 = "T_TUTORIAL_CAMPFIRE_02";
	public const string T_TUTORIAL_CAMPFIRE_03 = "T_TUTORIAL_CAMPFIRE_03";
	public const string T_TUTORIAL_CAMPFIRE_04 = "T_TUTORIAL_CAMPFIRE_04";
	/// <summary>
	/// CLOUDS (_01, _02) and CLOUDS_SPLIT (_01, _02) are separate series; the split keys follow
	/// because "_S" sorts after "_0".
	/// </summary>
	public const string T_TUTORIAL_CLOUDS_01 = "T_TUTORIAL_CLOUDS_01";
	public const string T_TUTORIAL_CLOUDS_02 = "T_TUTORIAL_CLOUDS_02";
	public const string T_TUTORIAL_CLOUDS_SPLIT_01 = "T_TUTORIAL_CLOUDS_SPLIT_01";
	public const string T_TUTORIAL_CLOUDS_SPLIT_02 = "T_TUTORIAL_CLOUDS_SPLIT_02";
	public const string T_TUTORIAL_DISRUPT_01 = "T_TUTORIAL_DISRUPT_01";
	public const string T_TUTORIAL_DISRUPT_02 = "T_TUTORIAL_DISRUPT_02";
	public const string T_TUTORIAL_DRINK_WATER = "T_TUTORIAL_DRINK_WATER";
	public const string T_TUTORIAL_EAT_01 = "T_TUTORIAL_EAT_01";
	public const string T_TUTORIAL_EAT_02 = "T_TUTORIAL_EAT_02";
	public const string T_TUTORIAL_EAT_03 = "T_TUTORIAL_EAT_03";
	public const string T_TUTORIAL_EAT_04 = "T_TUTORIAL_EAT_04";
	/// <summary>
	/// FLOWERS runs _01 to _06 and precedes FLOWER_PETALS (_01 to _03) because 'S' comes before
	/// '_'; PLANT_FLOWERS is a third, two-entry series.
	/// </summary>
	public const string T_TUTORIAL_FLOWERS_01 = "T_TUTORIAL_FLOWERS_01";
	public const string T_TUTORIAL_FLOWERS_02 = "T_TUTORIAL_FLOWERS_02";
	public const string T_TUTORIAL_FLOWERS_03 = "T_TUTORIAL_FLOWERS_03";
	public const string T_TUTORIAL_FLOWERS_04 = "T_TUTORIAL_FLOWERS_04";
	public const string T_TUTORIAL_FLOWERS_05 = "T_TUTORIAL_FLOWERS_05";
	public const string T_TUTORIAL_FLOWERS_06 = "T_TUTORIAL_FLOWERS_06";
	public const string T_TUTORIAL_FLOWER_PETALS_01 = "T_TUTORIAL_FLOWER_PETALS_01";
	public const string T_TUTORIAL_FLOWER_PETALS_02 = "T_TUTORIAL_FLOWER_PETALS_02";
	public const string T_TUTORIAL_FLOWER_PETALS_03 = "T_TUTORIAL_FLOWER_PETALS_03";
	public const string T_TUTORIAL_GAMEPAD = "T_TUTORIAL_GAMEPAD";
	public const string T_TUTORIAL_HAPPY_STARS_01 = "T_TUTORIAL_HAPPY_STARS_01";
	public const string T_TUTORIAL_HAPPY_STARS_02 = "T_TUTORIAL_HAPPY_STARS_02";
	public const string T_TUTORIAL_HAT_01 = "T_TUTORIAL_HAT_01";
	public const string T_TUTORIAL_HAT_02 = "T_TUTORIAL_HAT_02";
	public const string T_TUTORIAL_HEAT_01 = "T_TUTORIAL_HEAT_01";
	public const string T_TUTORIAL_HEAT_02 = "T_TUTORIAL_HEAT_02";
	public const string T_TUTORIAL_INCREASE_STORAGE_01 = "T_TUTORIAL_INCREASE_STORAGE_01";
	public const string T_TUTORIAL_ITEM_01 = "T_TUTORIAL_ITEM_01";
	public const string T_TUTORIAL_LEVELUP_01 = "T_TUTORIAL_LEVELUP_01";
	public const string T_TUTORIAL_LEVELUP_02 = "T_TUTORIAL_LEVELUP_02";
	public const string T_TUTORIAL_LIGHTNING_01 = "T_TUTORIAL_LIGHTNING_01";
	public const string T_TUTORIAL_LIGHTNING_02 = "T_TUTORIAL_LIGHTNING_02";
	/// <summary>
	/// LONGPRESS has two entries and LONGPRESS_SHEEP three; a step number valid in one is not
	/// always valid in the other.
	/// </summary>
	public const string T_TUTORIAL_LONGPRESS_01 = "T_TUTORIAL_LONGPRESS_01";
	public const string T_TUTORIAL_LONGPRESS_02 = "T_TUTORIAL_LONGPRESS_02";
	public const string T_TUTORIAL_LONGPRESS_SHEEP_01 = "T_TUTORIAL_LONGPRESS_SHEEP_01";
	public const string T_TUTORIAL_LONGPRESS_SHEEP_02 = "T_TUTORIAL_LONGPRESS_SHEEP_02";
	public const string T_TUTORIAL_LONGPRESS_SHEEP_03 = "T_TUTORIAL_LONGPRESS_SHEEP_03";
	/// <summary>
	/// MUSHROOM runs _01 to _05, the longest tutorial series apart from FLOWERS.
	/// </summary>
	public const string T_TUTORIAL_MUSHROOM_01 = "T_TUTORIAL_MUSHROOM_01";
	public const string T_TUTORIAL_MUSHROOM_02 = "T_TUTORIAL_MUSHROOM_02";
	public const string T_TUTORIAL_MUSHROOM_03 = "T_TUTORIAL_MUSHROOM_03";
	public const string T_TUTORIAL_MUSHROOM_04 = "T_TUTORIAL_MUSHROOM_04";
	public const string T_TUTORIAL_MUSHROOM_05 = "T_TUTORIAL_MUSHROOM_05";
	public const string T_TUTORIAL_OVERVIEW = "T_TUTORIAL_OVERVIEW";
	public const string T_TUTORIAL_PASTURE_01 = "T_TUTORIAL_PASTURE_01";
	public const string T_TUTORIAL_PASTURE_02 = "T_TUTORIAL_PASTURE_02";
	public const string T_TUTORIAL_PHOTO_01 = "T_TUTORIAL_PHOTO_01";
	public const string T_TUTORIAL_PHOTO_02 = "T_TUTORIAL_PHOTO_02";
	public const string T_TUTORIAL_PLANT_FLOWERS_01 = "T_TUTORIAL_PLANT_FLOWERS_01";
	public const string T_TUTORIAL_PLANT_FLOWERS_02 = "T_TUTORIAL_PLANT_FLOWERS_02";
	public const string T_TUTORIAL_PLAY_01 = "T_TUTORIAL_PLAY_01";
	public const string T_TUTORIAL_PLAY_02 = "T_TUTORIAL_PLAY_02";
	public const string T_TUTORIAL_POKE_SHEEP_01 = "T_TUTORIAL_POKE_SHEEP_01";
	public const string T_TUTORIAL_POKE_SHEEP_02 = "T_TUTORIAL_POKE_SHEEP_02";
	public const string T_TUTORIAL_POKE_SHEEP_03 = "T_TUTORIAL_POKE_SHEEP_03";
	/// <summary>
	/// PUDDLE_LARGE has three steps and PUDDLE_SMALL two.
	/// </summary>
	public const string T_TUTORIAL_PUDDLE_LARGE_01 = "T_TUTORIAL_PUDDLE_LARGE_01";
	public const string T_TUTORIAL_PUDDLE_LARGE_02 = "T_TUTORIAL_PUDDLE_LARGE_02";
	public const string T_TUTORIAL_PUDDLE_LARGE_03 = "T_TUTORIAL_PUDDLE_LARGE_03";
	public const string T_TUTORIAL_PUDDLE_SMALL_01 = "T_TUTORIAL_PUDDLE_SMALL_01";
	public const string T_TUTORIAL_PUDDLE_SMALL_02 = "T_TUTORIAL_PUDDLE_SMALL_02";
	/// <summary>
	/// RATEME_01 is a series of one.
	/// </summary>
	public const string T_TUTORIAL_RATEME_01 = "T_TUTORIAL_RATEME_01";
	public const string T_TUTORIAL_ROLL_01 = "T_TUTORIAL_ROLL_01";
	public const string T_TUTORIAL_ROLL_02 = "T_TUTORIAL_ROLL_02";
	public const string T_TUTORIAL_SEESAW_01 = "T_TUTORIAL_SEESAW_01";
	public const string T_TUTORIAL_SHOP_01 = "T_TUTORIAL_SHOP_01";
	public const string T_TUTORIAL_SHOP_02 = "T_TUTORIAL_SHOP_02";
	public const string T_TUTORIAL_SWING_01 = "T_TUTORIAL_SWING_01";
	public const string T_TUTORIAL_THROW_01 = "T_TUTORIAL_THROW_01";
	public const string T_TUTORIAL_THROW_02 = "T_TUTORIAL_THROW_02";
	/// <summary>
	/// THUNDER (_01 to _03) and LIGHTNING (_01 to _02) are separate tutorial series.
	/// </summary>
	public const string T_TUTORIAL_THUNDER_01 = "T_TUTORIAL_THUNDER_01";
	public const string T_TUTORIAL_THUNDER_02 = "T_TUTORIAL_THUNDER_02";
	public const string T_TUTORIAL_THUNDER_03 = "T_TUTORIAL_THUNDER_03";
	public const string T_TUTORIAL_TRAMPOLINE = "T_TUTORIAL_TRAMPOLINE";
	public const string T_TUTORIAL_TREE_01 = "T_TUTORIAL_TREE_01";
	public const string T_TUTORIAL_TREE_02 = "T_TUTORIAL_TREE_02";
	public const string T_TUTORIAL_TREE_03 = "T_TUTORIAL_TREE_03";
	public const string T_TUTORIAL_TURN_01 = "T_TUTORIAL_TURN_01";
	public const string T_TUTORIAL_WELL = "T_TUTORIAL_WELL";
	public const string T_TUTORIAL_WOOL_01 = "T_TUTORIAL_WOOL_01";
	public const string T_TUTORIAL_WOOL_02 = "T_TUTORIAL_WOOL_02";
	public const string T_UPGRADE_STORAGE = "T_UPGRADE_STORAGE";
	/// <summary>
	/// VIDEO_TEXT and VIDEO_TEXT_2 follow the SADDLE pattern: the base key stands first and only
	/// the second carries an unpadded number.
	/// </summary>
	public const string T_VIDEO_TEXT = "T_VIDEO_TEXT";
	public const string T_VIDEO_TEXT_2 = "T_VIDEO_TEXT_2";
	public const string T_XPERIA_REWARDS_POPUP_TEXT = "T_XPERIA_REWARDS_POPUP_TEXT";
	public const string T_XPERIA_REWARDS_POPUP_TEXT_01 = "T_XPERIA_REWARDS_POPUP_TEXT_01";
	public const string T_XPERIA_REWARDS_POPUP_TEXT_02 = "T_XPERIA_REWARDS_POPUP_TEXT_02";
	/// <summary>
	/// This last key sorts after the entry above it because 'E' precedes '_'; a new key added at
	/// the end would need to sort after XP_BOOST to keep this order.
	/// </summary>
	public const string T_XP_BOOST = "T_XP_BOOST";
}
