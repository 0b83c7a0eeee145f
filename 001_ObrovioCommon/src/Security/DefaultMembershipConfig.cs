namespace Obrovio.Common.Security {
	/// <summary>
	/// Clase que implementa la configuración de seguridad con valores por defecto
	/// </summary>
	public class DefaultMembershipConfig : ISecurityConfig {

		#region "DefaultMembershipConfig - private properties"
		/// <summary>
		/// Application para Obrovio.CMS.Security Admin DB
		/// </summary>
		private string applicationName = "ObrovioCMSBackend";

		/// <summary>
		/// Número máximo de intentos fallidos para user
		/// </summary> 
		private int maxInvalidPasswordAttempts = 5;

		/// <summary>
		/// Intervalo de tiempo (minutos) en el que contarán los intentos fallidos de acceso
		/// </summary>
		private int passwordAttemptWindow = 5;

		/// <summary>
		/// Complejidad de las password a nivel de minúsculas 
		/// </summary>
		private int minRequiredLowerCaseCharacters = 0;

		/// <summary>
		/// Complejidad de las password a nivel de mayúsculas.
		/// </summary>
		private int minRequiredUpperCaseCharacters = 0;

		/// <summary>
		/// Compelidad de las password a nivel numérico
		/// </summary>
		private int minRequiredNumericCharacters = 0;

		/// <summary>
		/// Compleidad de las password a nivel no alfanumérico
		/// </summary>
		private int minRequiredNonAlphanumericCharacters = 0;

		/// <summary>
		/// Longitud mínima de las password
		/// </summary>
		private int minRequiredPasswordLength = 7;

		/// <summary>
		/// Expresión regular para validar las password
		/// </summary>
		private string passwordStrengthRegularExpression = string.Empty;

		/// <summary>
		/// Activar o no la posibilidad de la resetar las passwords
		/// </summary>
		private bool enablePasswordReset = true;

		/// <summary>
		/// Requiere que el usuario provea una pregunta y respuesta secreta para el reset de password
		/// </summary>
		private bool requiresQuestionAndAnswer = true;

		/// <summary>
		/// El email debe ser único en la base de datos de users
		/// </summary>
		private bool requiresUniqueEmail = false;

		/// <summary>
		/// El telefono móvil debe ser único en la base de datos de users
		/// </summary>
		private bool requiresUniqueMobilePhone = false;

		/// <summary>
		/// Fixed at false. The class has no setters, so every value here is a built-in default and
		/// changing one means editing this file.
		/// </summary>
		private bool writeExceptionsToEventLog = false;

		/// <summary>
		/// Algoritmo de encriptación para la password
		/// </summary>
		private string passwordFormat;

		/// <summary>
		/// Tiempo (minutos) una vez superado el número máximo de intentos fallidos para hacer una nueva solicitud
		/// </summary>
		private int tokenRequestsWindow = 1440;

		/// <summary>
		/// Número máximo de intentos fallidos de generar tokens
		/// </summary>
		private int maxTokenRequests = 3;

		/// <summary>
		/// Habilitar o deshabilitar apartado para super password
		/// </summary>
		private bool enableSuperPassword = false;

		/// <summary>
		/// Definir o recuperar super password
		/// </summary>
		private string superPassword;

		/// <summary>
		/// Fixed at true and exposed only through CheckOAuthTokensInDatabase.
		/// </summary>
		private bool checkOAuthTokensInDatabase = true;
		#endregion

		/// <summary>
		/// Contructor de la clase con los valores por defecto
		/// </summary>
		public DefaultMembershipConfig() {
		}

		#region "DefaultMembershipConfig - ISecurityConfig Members"

		/// <summary>
		/// Aplicación del sistema para la que se aplica la gestión de seguridad
		/// </summary>
		public string ApplicationName {
			// Every member is read-only, so all instances report the same settings.
			get {
				return applicationName;
			}
		}

		/// <summary>
		/// Número máximo de intentos fallidos de password para usuario
		/// </summary>
		public int MaxInvalidPasswordAttempts {
			// Counted together with PasswordAttemptWindow: with the defaults, five failed
			// passwords within five minutes reach the limit.
			get {
				return maxInvalidPasswordAttempts;
			}
		}

		/// <summary>
		/// Minutos en los que se cuentan el número de intentos
		/// </summary>
		public int PasswordAttemptWindow {
			get {
				return passwordAttemptWindow;
			}
		}

		/// <summary>
		/// Número de caracteres en minúsculas requeridos en la password
		/// </summary>
		public int MinRequiredLowerCaseCharacters {
			// Zero here and in the other per-character minimums adds no requirement for that kind
			// of character, so the seven-character length is the only count-based rule by default.
			get {
				return minRequiredLowerCaseCharacters;
			}
		}

		/// <summary>
		/// Número de carecteres en mayúsculas requeridos en la password
		/// </summary>
		public int MinRequiredUpperCaseCharacters {
			get {
				return minRequiredUpperCaseCharacters;
			}
		}

		/// <summary>
		/// Número de carecteres numéricos requeridos en la password
		/// </summary>
		public int MinRequiredNumericCharacters {
			get {
				return minRequiredNumericCharacters;
			}
		}

		/// <summary>
		/// Número de carecteres no alfanuméricos requeridos en la password
		///  </summary>
		public int MinRequiredNonAlphanumericCharacters {
			get {
				return minRequiredNonAlphanumericCharacters;
			}
		}

		/// <summary>
		/// El número de carecter mínimo de una password
		/// </summary>
		public int MinRequiredPasswordLength {
			get {
				return minRequiredPasswordLength;
			}
		}

		/// <summary>
		/// La expresión regular que se aplicará para verificar la fortaleza de la password
		/// </summary>
		public string PasswordStrengthRegularExpression {
			get {
				return passwordStrengthRegularExpression;
			}
		}

		/// <summary>
		/// Indica si se permite el reset de la password
		/// </summary>
		public bool EnablePasswordReset {
			get {
				return enablePasswordReset;
			}
		}

		/// <summary>
		/// Indica si se permite la recuperación de la password
		/// </summary>
		/// <value>Siempre false</value>
		public bool EnablePasswordRetrieval {
			// Retrieval cannot be turned on through this class, while reset is enabled by default.
			get {
				return false;
			}
		}

		/// <summary>
		/// Returns the default of true, so with EnablePasswordReset also true a reset asks for the
		/// secret question and answer.
		/// </summary>
		public bool RequiresQuestionAndAnswer {
			get {
				return requiresQuestionAndAnswer;
			}
		}

		/// <summary>
		/// False by default, so users may share an email address.
		/// </summary>
		public bool RequiresUniqueEmail {
			get {
				return requiresUniqueEmail;
			}
		}

		/// <summary>
		/// Indica si el telefono movil debe ser único en la base de datos de users
		/// </summary>
		public bool RequiresUniqueMobilePhone {
			get {
				return requiresUniqueMobilePhone;
			}
		}

		/// <summary>
		/// Indica si los errores internos deben anotarse en el eventlog del sistema
		/// </summary>
		public bool WriteExceptionsToEventLog {
			get {
				return writeExceptionsToEventLog;
			}
		}

		/// <summary>
		/// Número máximo de solicitudes de tokens satisfactorias previa al superar el número de intentos fallidos
		///  </summary>
		public int MaxTokenRequests {
			// Works with TokenRequestsWindow: after three requests, a new one waits out the
			// window.
			get {
				return maxTokenRequests;
			}
		}

		/// <summary>
		/// Minutos necesarios transcurridos una vez superado el número máximo de intentos fallidos para realizar una nueva solicitud
		/// </summary>
		public int TokenRequestsWindow {
			// 1440 minutes is 24 hours.
			get {
				return tokenRequestsWindow;
			}
		}

		/// <summary>
		/// False by default, so the super password option is off.
		/// </summary>
		public bool EnableSuperPassword {
			get {
				return enableSuperPassword;
			}
		}

		/// <summary>
		/// The backing field is never assigned in this class, so this returns null.
		/// </summary>
		public string SuperPassword {
			get {
				return superPassword;
			}
		}

		/// <summary>
		/// True by default, so OAuth tokens are checked against the database.
		/// </summary>
		public bool CheckOAuthTokensInDatabase {
			get {
				return checkOAuthTokensInDatabase;
			}
		}

		#endregion
	}
}
