/*
 * Lists the languages the program knows, each with an explicit int value and a
 * System.ComponentModel Description attribute holding its display text. The number is what
 * survives a cast to and from int; the display text has to be read through reflection.
 */
namespace MileZa.ModelHelper
{
    /// <summary>
    /// No member has the value 0, so default(MIDALINLanguages) is an unnamed value. Casting an
    /// unlisted int such as 1032 also produces an unnamed value, with no error.
    /// </summary>
    public enum MIDALINLanguages
    {
        [System.ComponentModel.Description("Chinese (Traditional)")]
        ChineseTraditional = 1028,
        [System.ComponentModel.Description("Czech")]
        Czech = 1029,
        [System.ComponentModel.Description("Danish")]
        Danish = 1030,
        [System.ComponentModel.Description("German")]
        German = 1031,
        [System.ComponentModel.Description("English")]
        English = 1033,
        [System.ComponentModel.Description("Finnish")]
        Finnish = 1035,
        /// <summary>
        /// Spanish (1034) is declared after Finnish (1035), but Enum.GetValues sorts by value and
        /// so returns Spanish first.
        /// </summary>
        [System.ComponentModel.Description("Spanish")]
        Spanish = 1034,
        [System.ComponentModel.Description("French")]
        French = 1036,
        [System.ComponentModel.Description("Hungarian")]
        Hungarian = 1038,
        [System.ComponentModel.Description("Italian")]
        Italian = 1040,
        [System.ComponentModel.Description("Japanese")]
        Japanese = 1041,
        [System.ComponentModel.Description("Korean")]
        Korean = 1042,
        [System.ComponentModel.Description("Dutch")]
        Dutch = 1043,
        [System.ComponentModel.Description("Norwegian")]
        Norwegian = 1044,
        [System.ComponentModel.Description("Polish")]
        Polish = 1045,
        /// <summary>
        /// The description adds "(Brazil)" to the member name, so text shown to users should come
        /// from the description, not the name.
        /// </summary>
        [System.ComponentModel.Description("Portuguese (Brazil)")]
        Portuguese = 1046,
        [System.ComponentModel.Description("Russian")]
        Russian = 1049,
        [System.ComponentModel.Description("Slovak")]
        Slovak = 1051,
        [System.ComponentModel.Description("Swedish")]
        Swedish = 1053,
        [System.ComponentModel.Description("Turkish")]
        Turkish = 1055,
        [System.ComponentModel.Description("Chinese")]
        Chinese = 2052
    }
}
