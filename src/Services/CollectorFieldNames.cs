namespace VideoDownloader.Services
{
    /// <summary>
    /// Контейнер для имён константных полей, которым будет присвоено значение, отправляемое на сервер статистики
    /// </summary>
    public static class CollectorFieldNames
    {
        /// <summary>
        /// Идентификация сессии
        /// </summary>
        public static readonly string SessionID = "SessionID";

        /// <summary>
        /// Имя модификации, с которой работает пользователь
        /// </summary>
        public static readonly string ProgramName = "ProgramName";

        /// <summary>
        /// Идентификатор пользователя
        /// </summary>
        public static readonly string Guid = "Guid";

        /// <summary>
        /// Разрешение экрана
        /// </summary>
        public static readonly string ScreenResolution = "ScreenResolution";

        /// <summary>
        /// Версия программы
        /// </summary>
        public static readonly string ProgramVersion = "ProgramVersion";

        /// <summary>
        /// Версия операционной системы
        /// </summary>
        public static readonly string OSVersion = "OperatingSystemVersion";

        /// <summary>
        /// Является ли ОС 64-разрядной
        /// </summary>
        public static readonly string Is64BitOS = "Is64BitOS";

        /// <summary>
        /// Версия установленного браузера Internet Explorer
        /// </summary>
        public static readonly string IEVersion = "InternetExplorerVersion";

        /// <summary>
        /// Версия установленного браузера Mozilla Firefox
        /// </summary>
        public static readonly string FirefoxVersion = "FirefoxVersion";

        /// <summary>
        /// Версия установленного браузера Google Chrome
        /// </summary>
        public static readonly string ChromeVersion = "ChromeVersion";

        /// <summary>
        /// Имя установленного процессора компьютера пользователя
        /// </summary>
        public static readonly string CPU_Name = "CPUName";

        /// <summary>
        /// Количество установленной на компьютере пользователя ОЗУ
        /// </summary>
        public static readonly string TotalRAM = "TotalRam";

        /// <summary>
        /// Проверка подлинности ОС Windows
        /// </summary>
        public static readonly string IsGenuineWindows = "IsGenuine";

        /// <summary>
        /// Редакция ОС
        /// </summary>
        public static readonly string WindowsEdition = "WindowsEdition";

        /// <summary>
        /// Включены ли в ОС прокси для работы ФВД
        /// </summary>
        public static readonly string ProxyEnable = "ProxyEnable";

        /// <summary>
        /// Sent from the first-run flag of the application settings, so it is true only in the
        /// session where that flag is set.
        /// </summary>
        public static readonly string IsNewUser = "IsNewUser";

        /// <summary>
        /// Качество по умолчанию, установленное на данном сервере
        /// </summary>
        public static readonly string DefaultQuality = "DefaultQuality";

        /// <summary>
        /// Пользователь сам выбрал качество
        /// </summary>
        public static readonly string SelectedQuality = "SelectedQuality";

        /// <summary>
        /// Пользователь изменил качество
        /// </summary>
        public static readonly string QualityChanged = "QualityChanged";

        /// <summary>
        /// Количество качеств
        /// </summary>
        public static readonly string QualitiesCount = "QualitiesCount";

        /// <summary>
        /// Доступные качества на Youtube
        /// </summary>
        public static readonly string AvailableYoutubeQualities = "AvailableYoutubeQualities";

        /// <summary>
        /// Количество видеороликов в плейлисте
        /// </summary>
        public static readonly string VideosCount = "VideosCount";

        /// <summary>
        /// Количество выбранных видеороликов
        /// </summary>
        public static readonly string SelectedVideosCount = "SelectedVideosCount";

        /// <summary>
        /// Количество скачанных видеороликов
        /// </summary>
        public static readonly string DownloadedVideosCount = "DownloadedVideosCount";

        /// <summary>
        /// Адрес медиапотока
        /// </summary>
        public static readonly string Url = "Url";

        /// <summary>
        /// Идентификатор сайта
        /// </summary>
        public static readonly string SiteID = "SiteID";

        /// <summary>
        /// Адрес разбирается как: Плейлист/Видеоролик
        /// </summary>
        public static readonly string UrlType = "UrlType";

        /// <summary>
        /// No value for this name is written by the builder shown here; the name is reserved so
        /// that every caller that reports the button uses the same spelling.
        /// </summary>
        public static readonly string ButtonType = "ButtonType";

        /// <summary>
        /// Ключевые слова о видеороликах, с которыми работал пользователь
        /// </summary>
        public static readonly string VideoKeywords = "VideoKeywords";

        /// <summary>
        /// Действие, выбранное пользователем: Открыть в плеере, Скачать видеоролик, Конвертировать видеоролик
        /// </summary>
        public static readonly string SelectedAction = "SelectedAction";

        /// <summary>
        /// Продолжительность видеоролика
        /// </summary>
        public static readonly string Duration = "Duration";

        /// <summary>
        /// Автодокачка файлов
        /// </summary>
        public static readonly string OneClickModeEnable = "OneClickModeEnable";
    }
}
