/*
 * Tests check how the settings and product handlers respond to language choices. They cover the
 * eleven-entry language list, language selection with its English fallback and change events, and
 * the shipped product JSON. The last test builds a ProductHandler without its constructor and
 * calls its private language handler by reflection, then checks that the privacy policy link
 * changes with the language.
 */
using DJDesk.Help;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Xunit;

namespace DJDesk.Tests
{
    public class SettingTests
    {
        [Fact]
        public void LanguageListHoldsElevenLanguagesOrderedByMemberName()
        {
            var names = new SettingHandler().LanguageList.Select(l => l.FieldName).ToList();

            Assert.Equal(11, names.Count);
            // The list must equal a copy sorted by default string comparison, so any entry out of
            // order fails the test.
            Assert.Equal(names.OrderBy(n => n).ToList(), names);
        }

        [Fact]
        public void LanguageSelectsByPrefixAndFallsBackToEnglish()
        {
            var setting = new SettingHandler();
            var raised = new List<string>();
            setting.LanguageChangedHandler += raised.Add;

            setting.Language = "pt-BR";
            Assert.Equal("pt-PT", ((LanguageModel)setting.CurrentItem).RegionCode);

            setting.Language = "xx-XX";
            Assert.Equal("en-US", setting.Language);
            Assert.Equal("en-US", ((LanguageModel)setting.CurrentItem).RegionCode);

            setting.CurrentItem = setting.LanguageList.First(l => l.RegionCode == "ja-JP");
            Assert.Equal("ja-JP", setting.Language);
            // Each assignment raises the event with the value as set, so "xx-XX" is recorded
            // rather than its fallback "en-US". Setting CurrentItem raises it too.
            Assert.Equal(new[] { "pt-BR", "xx-XX", "ja-JP" }, raised);
        }

        [Fact]
        public void ShippedProductsEachHaveAnEnglishEntry()
        {
            // ProductModel's image property needs WPF, so the same JSON is read as plain objects.
            var products = JArray.Parse(Encoding.UTF8.GetString(Properties.Resources.Products));

            Assert.True(products.Count >= 2);
            Assert.All(products, p => Assert.False(string.IsNullOrEmpty((string)p["MultiLanguageDictionary"]["en-US"]["DisplayName"])));
        }

        [Fact]
        public void PrivacyPolicyLinkFollowsTheLanguage()
        {
            // The constructor needs WPF, so the handler is made bare and told of the language
            // change as SettingHandler tells it.
            var about = (ProductHandler)FormatterServices.GetUninitializedObject(typeof(ProductHandler));
            // GetUninitializedObject runs no constructor, so every field starts null; the
            // collection is set before the handler is invoked.
            about.ProductsObservableCollection = new ObservableCollection<ProductModel>();
            var languageChanged = typeof(ProductHandler).GetMethod("LanguageChangedEventHandler", BindingFlags.NonPublic | BindingFlags.Instance);

            languageChanged.Invoke(about, new object[] { "zh-CN" });
            string chinese = about.PrivacyPolicy_Value;
            languageChanged.Invoke(about, new object[] { "en-US" });

            // The two links are compared as well, so a link that ignores the language fails even
            // when it ends in the English file name.
            Assert.NotEqual(chinese, about.PrivacyPolicy_Value);
            Assert.EndsWith("policy_en.html", about.PrivacyPolicy_Value);
        }
    }
}
