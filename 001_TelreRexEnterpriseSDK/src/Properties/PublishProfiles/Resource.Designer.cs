namespace TelreRex.Enterprise.SDK.Properties.PublishProfiles {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс был создан автоматически помощью StronglyTypedResourceBuilder
    // класс с помощью таких средств, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TelreRex.Enterprise.SDK.Properties.PublishProfiles.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указан адрес.
        /// </summary>
        internal static string AddressIsNullError {
            get {
                return ResourceManager.GetString("AddressIsNullError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Необходима аутентификация.
        /// </summary>
        internal static string AuthorizationError {
            get {
                return ResourceManager.GetString("AuthorizationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестная ошибка требующая отправить запрос #10003. Получен EmptyListError для тела ответа {0} для запроса {1} {2}.
        /// </summary>
        internal static string EmptyListErrorForLogger {
            get {
                return ResourceManager.GetString("EmptyListErrorForLogger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестная ошибка требующая отправить запрос #10001. Получен Empty ответ для запроса {0} {1} с кодом ответа = {2}.
        /// </summary>
        internal static string EmptyResponseForLogger {
            get {
                return ResourceManager.GetString("EmptyResponseForLogger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка EndPointNotFound для запроса {0} {1} с кодом {2}.
        /// </summary>
        internal static string EndPointNotFoundForLogger {
            get {
                return ResourceManager.GetString("EndPointNotFoundForLogger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестная ошибка. Обратитесь к администратору, чтобы получить дополнительную информацию в журнале.
        /// </summary>
        internal static string ErrorRequestForUser {
            get {
                return ResourceManager.GetString("ErrorRequestForUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доступ запрещен.
        /// </summary>
        internal static string Forbidden {
            get {
                return ResourceManager.GetString("Forbidden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указан Logger.
        /// </summary>
        internal static string LoggerIsNullError {
            get {
                return ResourceManager.GetString("LoggerIsNullError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестная ошибка требующая отправить запрос #10002. При выполнении запрос {0} получен Forbidden без тела запроса с кодом {1}. Возможно он обрабатывает неверные хедеры.
        /// </summary>
        internal static string NullSendForbiddenForLogger {
            get {
                return ResourceManager.GetString("NullSendForbiddenForLogger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка {0} #10024. {1}.
        /// </summary>
        internal static string RequestError {
            get {
                return ResourceManager.GetString("RequestError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка {0} #10023. Ошибка при отправке запроса {1} {2} для пользователя. Обратитесь к администратору системы.
        /// </summary>
        internal static string RequestSendErrorForUser {
            get {
                return ResourceManager.GetString("RequestSendErrorForUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр {0} должен быть указан и не может быть пустым.
        /// </summary>
        internal static string RequiredNotNull {
            get {
                return ResourceManager.GetString("RequiredNotNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка {0} #10018. Ошибка при десериализации ответа {1} для пользователя. Обратитесь к администратору системы.
        /// </summary>
        internal static string ResponseDeserializeErrorForUser {
            get {
                return ResourceManager.GetString("ResponseDeserializeErrorForUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка {0} #{1} . Ошибка при десериализации.
        /// </summary>
        internal static string SDK_DeserializeErrorTemplate {
            get {
                return ResourceManager.GetString("SDK_DeserializeErrorTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестная ошибка требующая отправить запрос #10008. Ошибка при сериализации параметров запроса {0} {1}. {2}.
        /// </summary>
        internal static string SerializeErrorForLogger {
            get {
                return ResourceManager.GetString("SerializeErrorForLogger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка {0} #10022. Ошибка при отправке запроса {1} {2}. {3} для пользователя. Обратитесь к администратору системы.
        /// </summary>
        internal static string ServerConnectionError {
            get {
                return ResourceManager.GetString("ServerConnectionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнение запроса {0} #10015 {1} приостановлено, сервер пока недоступен.
        /// </summary>
        internal static string TimeoutRequest {
            get {
                return ResourceManager.GetString("TimeoutRequest", resourceCulture);
            }
        }
    }
}
