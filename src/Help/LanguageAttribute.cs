/*
 * Ties each supported language to a display name and a region code through an attribute on its
 * enum member. SettingHandler reads these attributes by reflection to build its language list. The
 * region codes are the keys ProductHandler uses to look up its label texts and product
 * translations.
 */
using System;

namespace DJDesk.Help
{
    /// <summary>
    /// SettingHandler sorts the list built from these members by member name, not by number. So the
    /// order shown is Chinese, English, French, German, Japanese, Korean, Portuguese, Russian,
    /// Spanish, Thai, Vietnamese. Each region code here has a matching key in ProductHandler's
    /// label dictionary.
    /// </summary>
    public enum LanguageType
    {
        /// <summary>
        /// 简体中文
        /// </summary>
        [Language(displayName: "简体中文", regionCode: "zh-CN")]
        Chinese = 0,

        /// <summary>
        /// English
        /// </summary>
        [Language(displayName: "English", regionCode: "en-US")]
        English = 1,

        /// <summary>
        /// 日本語
        /// </summary>
        [Language(displayName: "日本語", regionCode: "ja-JP")]
        Japanese = 2,

        /// <summary>
        /// 한국어
        /// </summary>
        [Language(displayName: "한국어", regionCode: "ko-KR")]
        Korean = 3,

        /// <summary>
        /// Русский
        /// </summary>
        [Language(displayName: "Русский", regionCode: "ru-RU")]
        Russian = 4,

        /// <summary>
        /// Français
        /// </summary>
        [Language(displayName: "Français", regionCode: "fr-FR")]
        French = 5,

        /// <summary>
        /// Deutsche
        /// </summary>
        [Language(displayName: "Deutsche", regionCode: "de-DE")]
        German = 6,

        /// <summary>
        /// ไทย
        /// </summary>
        [Language(displayName: "ไทย", regionCode: "th-TH")]
        Thai = 7,

        /// <summary>
        /// Tiếng Việt
        /// </summary>
        [Language(displayName: "Tiếng Việt", regionCode: "vi-VN")]
        Vietnamese = 8,
        /// <summary>
        /// Español
        /// </summary>
        [Language(displayName: "Español", regionCode: "es-ES")]
        Spanish = 9,

        /// <summary>
        /// Português
        /// </summary>
        [Language(displayName: "Português", regionCode: "pt-PT")]
        Portuguese = 10,
    }

    /// <summary>
    /// 语言
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    class LanguageAttribute : Attribute
    {
        public string DisplayName { get; private set; }
        public string RegionCode { get; private set; }
        /// <summary>
        /// The defaults apply only when an argument is left out; every member above passes both
        /// values explicitly.
        /// </summary>
        public LanguageAttribute(string displayName = "简体中文", string regionCode = "zh-CN", [System.Runtime.CompilerServices.CallerMemberName] string fieldName = null)
        {
            this.DisplayName = displayName;
            this.RegionCode = regionCode;
        }
    }
}
