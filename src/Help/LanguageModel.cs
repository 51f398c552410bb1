using System;
using System.Runtime.CompilerServices;

namespace DJDesk.Help
{
    /// <summary>
    /// 语言模型
    /// </summary>
    public class LanguageModel : IComparable<LanguageModel>
    {
        /// <summary>
        /// 比较
        /// </summary>
        /// <param name="compareModel"></param>
        /// <returns></returns>
        public int CompareTo(LanguageModel compareModel)
        {
            // Orders by enum member name, with a culture-sensitive string compare. Used by
            // LanguageList.Sort. A null argument throws NullReferenceException.
            return this.FieldName.CompareTo(compareModel.FieldName);
        }
        /// <summary>
        /// 语言类型
        /// </summary>
        public int Val { get; set; } = -1;
        /// <summary>
        /// 模型名称
        /// </summary>
        public string FieldName { get; set; } = string.Empty;
        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName { get; set; } = string.Empty;
        /// <summary>
        /// 语言标识
        /// </summary>
        public string RegionCode { get; set; } = string.Empty;
    }
}
