/*
 * Supplies a panel with localized labels and a bindable product list. The constructor fills a
 * dictionary of label texts keyed by region code and wires change notifications. It records the
 * current language and starts loading products from an embedded JSON resource on a worker thread.
 * Each label property looks up the current language and yields null when the key is absent. When
 * SettingHandler raises its language event, the handler stores the new code and re-raises
 * PropertyChanged for the labels. It then re-localizes each loaded product, falling back to its
 * en-US text.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace DJDesk.Help
{
    public class ProductHandler : BaseHandler
    {
        #region 属性
        /// <summary>
        /// Items are only added on the UI thread through the dispatcher. Each add raises
        /// CollectionChanged, which is forwarded as a PropertyChanged for this property.
        /// </summary>
        public ObservableCollection<ProductModel> ProductsObservableCollection { get; set; } = new ObservableCollection<ProductModel>();

        /// <summary>
        /// 公司信息
        /// </summary>
        private TitleModel GetInformationData
        {
            get
            {
                // A code without an exact key yields null here, and every label then reads null
                // through the ?. operators. For example, "en-GB" reaches this field unchanged from
                // the language setter.
                if (_companyInformationDictionary.ContainsKey(_language))
                {
                    return _companyInformationDictionary[_language];
                }
                return null;
            }
        }
        /// <summary>
        /// 语言
        /// </summary>
        private string _language;

        /// <summary>
        /// 公司信息字典集合
        /// </summary>
        private Dictionary<string, TitleModel> _companyInformationDictionary = new Dictionary<string, TitleModel>();
        #endregion

        #region 公司信息
        /// <summary>
        /// 开发者
        /// </summary>
        public string Developer { get { return GetInformationData?.Developer; } }

        /// <summary>
        /// The _Value properties return fixed text that does not follow the language. The
        /// exceptions are PrivacyPolicy_Value and UserAgreement_Value, which pick a page by
        /// language.
        /// </summary>
        public string Developer_Value { get { return "Example Software Co., Ltd."; } }

        /// <summary>
        /// 产品官网
        /// </summary>
        public string WebSite { get { return GetInformationData?.WebSite; } }

        /// <summary>
        /// url
        /// </summary>
        public string WebSite_Value { get { return "https://www.apps.example/cn"; } }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email { get { return GetInformationData?.Email; } }

        /// <summary>
        /// email
        /// </summary>
        public string Email_Value { get { return "windows-support@apps.example"; } }

        /// <summary>
        /// 电话
        /// </summary>
        public string Phone { get { return GetInformationData?.Phone; } }

        /// <summary>
        /// phone
        /// </summary>
        public string Phone_Value { get { return "+86 000 0000 0000"; } }

        /// <summary>
        /// 隐私政策
        /// </summary>
        public string PrivacyPolicy { get { return GetInformationData?.PrivacyPolicy; } }

        /// <summary>
        /// url
        /// </summary>
        public string PrivacyPolicy_Value
        {
            get
            {
                // Only the exact code "zh-CN" selects the Chinese page; any other value, including
                // "zh-TW" or null, selects the English page.
                if (_language == "zh-CN")
                {
                    return "https://www.apps.example/moreapps/privacy_policy/dj3/policy_cn.html";
                }
                return "https://www.apps.example/moreapps/privacy_policy/dj3/policy_en.html";
            }
        }

        /// <summary>
        /// 用户协议
        /// </summary>
        public string UserAgreement { get { return GetInformationData?.UserAgreement; } }

        /// <summary>
        /// url
        /// </summary>
        public string UserAgreement_Value
        {
            get
            {
                // Same rule as PrivacyPolicy_Value: only an exact "zh-CN" gets the Chinese page.
                if (_language == "zh-CN")
                {
                    return "https://www.apps.example/protocol/audioEditor/protocol_cn.html";
                }
                return "https://www.apps.example/protocol/audioEditor/protocol_en.html";
            }
        }

        /// <summary>
        /// 我们的产品
        /// </summary>
        public string OurProducts { get { return GetInformationData?.OurProducts; } }
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        public ProductHandler()
        {
            // The order matters. Labels exist before any binding reads them, and CollectionChanged
            // is hooked before loading starts so that each add is reported.
            CompanyInformationInit();
            this.ProductsObservableCollection.CollectionChanged += ProductsObservableCollection_CollectionChanged;
            // Subscribes to the shared SettingHandler, so this instance keeps receiving language
            // changes for as long as that singleton raises them.
            SettingHandler.Instance.LanguageChangedHandler += LanguageChangedEventHandler;
            _language = SettingHandler.Instance.Language;
            // ProductsInitAsync is async void and returns at its first await, so the constructor
            // finishes before any product appears. An exception from the worker is rethrown on the
            // captured context, not thrown to this constructor.
            ProductsInitAsync();
        }

        /// <summary>
        /// 公司信息
        /// </summary>
        private void CompanyInformationInit()
        {
            // Dictionary.Add throws on a duplicate key, so this must run once per instance. The
            // keys must equal the RegionCode values on LanguageType to be found.
            _companyInformationDictionary.Add("zh-CN", new TitleModel("开发者", "产品官网", "邮箱", "电话", "隐私政策", "用户协议", "我们的产品"));
            _companyInformationDictionary.Add("en-US", new TitleModel("Developer", "Product official website", "Mailbox", "Phone", "Privacy Policy", "User Agreement", "Our products"));
            _companyInformationDictionary.Add("fr-FR", new TitleModel("Les développeurs", "Site officiel du produit", "Boites aux lettres", "Téléphone", "Politique de confidentialité", "Accord de l'utilisateur", "Nos produits"));
            _companyInformationDictionary.Add("de-DE", new TitleModel("Entwickler", "Produkt offizielle Website", "Briefkasten", "Telefon", "Datenschutz-Bestimmungen", "Nutzungsbedingungen", "Unsere Produkte"));
            _companyInformationDictionary.Add("vi-VN", new TitleModel("Nhà phát triển", "Trang web chính thức của sản phẩm", "Hộp thư", "Điện thoại", "Chính sách bảo mật", "sự thỏa thuận của người dùng", "Sản phẩm của chúng tôi"));
            _companyInformationDictionary.Add("pt-PT", new TitleModel("Desenvolvedores", "Site oficial do produto", "Caixa de correio", "telefone", "Política de Privacidade", "Termo de Acordo do Usuário", "Nossos produtos"));
            _companyInformationDictionary.Add("ru-RU", new TitleModel("Разработчики", "Официальный сайт продукта", "Почтовый ящик", "Телефон", "политика конфиденциальности", "Пользовательское Соглашение", "Наши продукты"));
            _companyInformationDictionary.Add("ja-JP", new TitleModel("開発者", "製品公式サイト", "メールボックス", "電話", "個人情報保護方針", "ユーザー規約", "当社の製品"));
            _companyInformationDictionary.Add("es-ES", new TitleModel("Desarrolladores", "Sitio web oficial del producto", "Buzón", "Teléfono", "Política de privacidad", "Acuerdo del Usuario", "Nuestros productos"));
            _companyInformationDictionary.Add("ko-KR", new TitleModel("개발자", "제품 공식 웹 사이트", "사서함", "전화", "개인 정보 정책", "사용자 동의", "우리의 제품"));
            _companyInformationDictionary.Add("th-TH", new TitleModel("นักพัฒนา", "เว็บไซต์อย่างเป็นทางการของผลิตภัณฑ์", "ตู้จดหมาย", "โทรศัพท์", "นโยบายความเป็นส่วนตัว", "ข้อตกลงการใช้", "ผลิตภัณฑ์ของเรา"));
        }

        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="filepath"></param>
        private string GetFileJson(string filepath)
        {
            // FileShare.ReadWrite lets the read succeed while another process holds the file open
            // for writing. FileMode.Open throws if the file does not exist.
            using (FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.GetEncoding("utf-8")))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        private async void ProductsInitAsync()
        {
            await Task.Run(() =>
            {
                // The embedded resource bytes are decoded as UTF-8 text and parsed by
                // Newtonsoft.Json into product objects.
                var products = JsonConvert.DeserializeObject<IEnumerable<ProductModel>>(System.Text.Encoding.UTF8.GetString(Properties.Resources.Products));
                var language = SettingHandler.Instance.Language;
                foreach (var product in products)
                {
                    // A product without an entry for this language keeps whatever DisplayName and
                    // Description deserialization left. There is no en-US fallback here, unlike in
                    // the language change handler.
                    if (product.MultiLanguageDictionary.ContainsKey(language))
                    {
                        product.DisplayName = product.MultiLanguageDictionary[language].DisplayName;
                        product.Description = product.MultiLanguageDictionary[language].Description;
                    }
                    // Invoke blocks the worker until each add runs on the UI thread. This keeps
                    // the collection bound to WPF on its own thread and preserves the JSON order.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ProductsObservableCollection.Add(product);
                    });
                }
            });
        }

        private void ProductsObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged(nameof(ProductsObservableCollection));
        }

        /// <summary>
        /// 语言变化
        /// </summary>
        /// <param name="region"></param>
        private void LanguageChangedEventHandler(string region)
        {
            // _language is assigned first so that the label getters read the new key when the
            // notifications below make bindings re-query them.
            _language = region;
            this.OnPropertyChanged(nameof(Developer));
            this.OnPropertyChanged(nameof(WebSite));
            this.OnPropertyChanged(nameof(Email));
            this.OnPropertyChanged(nameof(Phone));
            this.OnPropertyChanged(nameof(PrivacyPolicy));
            this.OnPropertyChanged(nameof(PrivacyPolicy_Value));
            this.OnPropertyChanged(nameof(UserAgreement));
            this.OnPropertyChanged(nameof(UserAgreement_Value));
            this.OnPropertyChanged(nameof(OurProducts));
            // Products not yet loaded are localized by ProductsInitAsync instead, which reads
            // SettingHandler.Instance.Language itself.
            if (ProductsObservableCollection.Count > 0)
            {
                foreach (var item in ProductsObservableCollection)
                {
                    if (item.MultiLanguageDictionary.ContainsKey(region))
                    {
                        item.DisplayName = item.MultiLanguageDictionary[region].DisplayName;
                        item.Description = item.MultiLanguageDictionary[region].Description;
                    }
                    else
                    {
                        // The fallback requires every product to have an en-US entry; otherwise
                        // the indexer throws KeyNotFoundException. Each assignment raises
                        // ProductModel.PropertyChanged, so bound item views refresh.
                        item.DisplayName = item.MultiLanguageDictionary["en-US"].DisplayName;
                        item.Description = item.MultiLanguageDictionary["en-US"].Description;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds one language's label texts. The constructor arguments must come in this order, as the
    /// calls in CompanyInformationControl's handler data use: developer, website, email, phone,
    /// privacy policy, user agreement, products.
    /// </summary>
    class TitleModel
    {
        public TitleModel(string developer, string website, string email, string phone, string privacyPolicy, string userAgreement, string ourProducts)
        {
            this.Developer = developer;
            this.WebSite = website;
            this.Email = email;
            this.Phone = phone;
            this.PrivacyPolicy = privacyPolicy;
            this.UserAgreement = userAgreement;
            this.OurProducts = ourProducts;
        }

        public string Developer { get; set; }
        public string WebSite { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string PrivacyPolicy { get; set; }
        public string UserAgreement { get; set; }
        public string OurProducts { get; set; }
    }

    /// <summary>
    /// Filled by Newtonsoft.Json from the product resource. DisplayName and Description raise
    /// PropertyChanged on every set, even when the value is unchanged, so relocalizing always
    /// refreshes bindings.
    /// </summary>
    public class ProductModel : INotifyPropertyChanged
    {
        [JsonProperty("FieldName")]
        public string FieldName { get; set; }

        private string _displayName;
        [JsonProperty("ProductHyperLink")]
        public string ProductHyperLink { get; set; }

        [JsonProperty("MultiLanguageDictionary")]
        public Dictionary<string, ProductInformationModel> MultiLanguageDictionary { get; set; }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName)));
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Description)));
            }
        }

        [JsonProperty("ThumbBase64")]
        public string ThumbBase64 { get; set; }

        private string _description;

        public BitmapSource ThumbBitmapSource
        {
            get
            {
                // An empty or whitespace-only ThumbBase64 gives no image instead of an exception.
                if (string.IsNullOrWhiteSpace(ThumbBase64))
                {
                    return null;
                }
                // A new BitmapImage is decoded on every read, with nothing cached. Text that is
                // not valid Base64 makes Convert.FromBase64String throw FormatException.
                var image = Convert.FromBase64String(ThumbBase64);
                BitmapImage thumbBitmap = new BitmapImage();
                thumbBitmap.BeginInit();
                thumbBitmap.StreamSource = new MemoryStream(image);
                thumbBitmap.EndInit();
                return thumbBitmap;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// One language's entry in a product's MultiLanguageDictionary.
    /// </summary>
    public class ProductInformationModel
    {
        [JsonProperty("DisplayName")]
        public string DisplayName { get; set; }
        [JsonProperty("Description")]
        public string Description { get; set; }
    }
}
