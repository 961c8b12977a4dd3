/*
 * Four independent enums: compendium entry identifiers with hand-assigned numbers, and the rarity,
 * season and type values used to describe an entry.
 */
namespace Elvinor.FrogeSurvivors
{
    public enum CompendiumEntry
    {
        /// <summary>
        /// None takes 0, the default of any unset CompendiumEntry, so it never collides with a
        /// named entry, all of which are 1000 or above.
        /// </summary>
        None,

        /// <summary>
        /// Entries are numbered by hand in blocks starting at 1000, 1025, 1050, 1075, 1100, 1200,
        /// 1300 and 1400; casting an integer that falls in a gap, such as 1011, yields an unnamed
        /// value.
        /// </summary>
        Can = 1000,
        Perch = 1001,
        Sardine = 1002,
        Sunfish = 1003,
        Muskey = 1004,
        Sturgeon = 1005,
        Pike = 1006,
        Walleye = 1007,
        Bass = 1008,
        Carp = 1009,
        Catfish = 1010,

        Clownfish = 1025,
        Goldfish = 1026,
        Rag = 1027,
        Surgeon = 1028,
        Coelacanth = 1029,
        Manta = 1030,
        Mola = 1031,
        Sockeye = 1032,
        Tuna = 1033,
        Angel = 1034,
        Butterfly = 1035,
        RedPorgy = 1036,

        Chub = 1050,
        CupRamen = 1051,
        Minnow = 1052,
        Shad = 1053,
        Mekong = 1054,
        GatorGar = 1055,
        Bowfin = 1056,
        Salmon = 1057,
        Grayling = 1058,
        SnappingTurtle = 1059,
        WaterSnake = 1060,

        Bream = 1075,
        Flounder = 1076,
        Rockfish = 1077,
        Tire = 1078,
        Swordfish = 1079,
        WhaleShark = 1080,
        Barracuda = 1081,
        Pufferfish = 1082,
        Lionfish = 1083,
        MoorishIdol = 1084,
        Starfish = 1085,

        Stone = 1100,
        Bronze = 1101,
        Silver = 1102,
        Tungsten = 1103,
        Gold = 1104,
        Platinum = 1105,
        Ruby = 1106,
        Emerald = 1107,
        Sapphire = 1108,

        Wheat = 1200,
        Cauliflower = 1201,
        Grapefruit = 1202,
        Potato = 1203,
        Pumpkin = 1204,
        Radish = 1205,
        Raspberry = 1206,
        Watermelon = 1207,
        Yam = 1208,

        Dog = 1300,
        Cat = 1301,
        Elephant = 1302,
        Capybara = 1303,
        Cow = 1304,
        Toucan = 1305,

        Rose = 1400,
    }

    public enum EntryRarity
    {
        /// <summary>
        /// Numbered implicitly from 0, so EntryRarity.Common is 0 while FishRarity.Common is 1;
        /// converting between them by integer shifts the rarity by one.
        /// </summary>
        Common,
        Uncommon,
        Rare,
        Epic,
        Legendary,
    }

    public enum EntrySeason
    {
        Spring,
        Summer,
        Autumn,
        Winter,
        /// <summary>
        /// All is 4 and follows the four single seasons.
        /// </summary>
        All,
    }

    public enum EntryType
    {
        Fish,
        Mineral,
        Crop,
        Flower,
    }
}
