/*
 * BaseHandler lets derived classes raise PropertyChanged, filling in the caller's name when none
 * is given. SettingHandler is the shared language setting, obtained through Instance from the
 * application resource "Setting" or created on first use. It builds its language list by
 * reflection over LanguageType. The Language and CurrentItem setters keep each other in step.
 * Every Language assignment raises LanguageChangedHandler, which ProductHandler listens to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace DJDesk.Help
{
    public abstract class BaseHandler : INotifyPropertyChanged
    {
        /// <summary>
        /// 属性改变
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 触发属性改变事件
        /// </summary>
        /// <param name="propertyName"></param>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Called without an argument from a property, CallerMemberName supplies that
            // property's name.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    /// <summary>
    /// 设置界面数据源
    /// </summary>
    public class SettingHandler : BaseHandler
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static SettingHandler _instance = null;

        /// <summary>
        /// 静态属性 单例 实现
        /// </summary>
        /// <returns></returns>
        public static SettingHandler Instance
        {
            get
            {
                // The instance is created lazily. An instance declared in application resources
                // under "Setting" is reused, so bindings and code share one object.
                // Application.Current must already exist when this is first read.
                if (_instance == null)
                {
                    if (Application.Current.Resources.Contains("Setting"))
                    {
                        _instance = (SettingHandler)Application.Current.Resources["Setting"];
                    }
                    else
                    {
                        _instance = new SettingHandler();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public SettingHandler()
        {
        }

        /// <summary>
        /// 多语言列表
        /// </summary>
        List<LanguageModel> _languageList;

        /// <summary>
        /// 多语言类型列表
        /// </summary>
        /// <returns></returns>
        public IEnumerable<LanguageModel> LanguageList
        {
            get
            {
                // Built once and then cached. Only enum fields that carry LanguageAttribute are
                // included.
                if (_languageList == null)
                {
                    _languageList = new List<LanguageModel>();
                    Type type = typeof(LanguageType);
                    foreach (var item in Enum.GetValues(type))
                    {
                        var fieldinfo = type.GetField(item.ToString());
                        var attribs = fieldinfo.GetCustomAttributes(typeof(LanguageAttribute), false);
                        if (attribs != null && attribs.Length > 0)
                        {
                            LanguageAttribute infoAttribute = (LanguageAttribute)attribs[0];
                            _languageList.Add(new LanguageModel()
                            {
                                Val = (int)item,
                                FieldName = item.ToString(),
                                DisplayName = infoAttribute.DisplayName,
                                RegionCode = infoAttribute.RegionCode
                            });
                        }
                    }
                    // Sort uses LanguageModel.CompareTo, which orders by enum member name rather
                    // than by Val.
                    _languageList.Sort();
                }
                return _languageList;
            }
        }

        /// <summary>
        /// Starts from the installed UI culture, for example "zh-CN". It is not checked against the
        /// list until the setter runs.
        /// </summary>
        private string _language = CultureInfo.InstalledUICulture.Name;

        /// <summary>
        /// 语言
        /// </summary>
        public string Language
        {
            get { return _language; }
            set
            {
                _language = value;
                // Matches on the part before the first hyphen as a substring of RegionCode. For
                // example, "fr-CA" gives "fr", which finds French "fr-FR"; _language stays
                // "fr-CA".
                string region = value.Split('-')[0];
                var expectedItem = LanguageList.FirstOrDefault(item => item.RegionCode.Contains(region));

                if (expectedItem == null)
                {
                    // No match, for example "sw-KE", resets the stored code to "en-US" and selects
                    // English through the string branch of CurrentItem.
                    _language = "en-US";
                    this.CurrentItem = _language;
                }
                else if (expectedItem != this.CurrentItem)
                {
                    // The string branch of CurrentItem only looks up a model and never assigns
                    // Language, so this does not recurse.
                    this.CurrentItem = expectedItem.RegionCode;
                }

                // Listeners receive the value as passed, not the corrected _language. After
                // "sw-KE", _language is "en-US" but the event still carries "sw-KE".
                LanguageChangedHandler?.Invoke(value);
                this.OnPropertyChanged(nameof(Language));
            }
        }

        /// <summary>
        /// 当前选中项
        /// </summary>
        public object CurrentItem
        {
            get
            {
                if (_currentItem == null)
                {
                    // Needs an exact RegionCode match. With a code like "fr-CA" this stays null
                    // and is looked up again on every read.
                    _currentItem = LanguageList.FirstOrDefault(item => item.RegionCode.Equals(Language));
                }
                return _currentItem;
            }
            set
            {
                if (value is string temp)
                {
                    _currentItem = LanguageList.FirstOrDefault(item => item.RegionCode.Equals(temp));
                }
                else if (value is LanguageModel item)
                {
                    // A model chosen by the caller goes through the Language setter, which also
                    // sets _currentItem through the string branch; the next line then assigns the
                    // same model. Values of any other type change nothing but still raise the
                    // notification.
                    Language = item.RegionCode;
                    _currentItem = item;
                }

                this.OnPropertyChanged(nameof(CurrentItem));
            }

        }
        private LanguageModel _currentItem;

        public delegate void LanguageChangedEvent(string region);
        public event LanguageChangedEvent LanguageChangedHandler;
    }
}
