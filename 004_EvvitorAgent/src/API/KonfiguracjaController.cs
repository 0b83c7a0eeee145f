/*
 * Serves POST endpoints for agent-wide configuration: service mode, measurement channels,
 * per-channel clam replacement and autocalibration, runtime environment info, cloud and
 * local-history settings, and the local password. Most handlers load either the single
 * UstawieniaAgenta record or a UstawieniaMałże record keyed by a channel name of the form "M0"
 * plus the channel number. They modify it, stamp DataModyfikacji, convert it with ToEvvitorModel
 * and save it. After a successful save they call the matching ConfigManager update, so the running
 * agent picks up the new values. Errors return 400 with an ApiError, and exceptions go to
 * HandleApiException.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using Evvitor.Agent.DAL.Model;
using Evvitor.API.ViewModels;
using Evvitor.Controller;
using Evvitor.Enums;
using System.Net;
using System.Reflection;
using Helper = Evvitor.Helper;

namespace Evvitor.Agent.API
{
	/// <summary>
	/// Konfiguracja.
	/// </summary>
	[ApiController]
	[Route("api/configuration")]
	public class KonfiguracjaController : EvvitorApiController
	{
		public KonfiguracjaController() : base() { }


		/// <summary>
		/// Ustawia tryb serwisowy.
		/// </summary>
		/// <param name="serviceMode"></param>
		/// <returns></returns>
		[Route("set-service-mode")]
		[HttpPost]
		public IActionResult TrybSerwisowy_Set([FromBody] bool serviceMode)
		{
			try
			{
				// This endpoint checks the password from the request header directly instead of
				// calling AllowSettingsChange, which the other save endpoints use.
				if (!CheckLocalPasswordFromRequestHeader())
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_InvalidLocalPassword);

				var agentSettings = _agent.AgentDAL.UstawieniaAgenta_Get();

				if (agentSettings == null)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_AgentsSettingsNotFound);

				// Nothing is written when the requested mode equals the stored one; the call then
				// returns 200 without a save, a ConfigManager update or any hardware command.
				bool serviceModeHasChanged = agentSettings.TrybSerwisowy != serviceMode;

				if (serviceModeHasChanged)
				{
					agentSettings.TrybSerwisowy = serviceMode;
					// The timestamp is set before conversion so that the saved model carries it.
					agentSettings.DataModyfikacji = DateTime.Now;
					var agentSettingsModel = agentSettings.ToEvvitorModel();

					bool successSave = _agent.AgentDAL.UstawieniaAgenta_Save(agentSettingsModel);

					if (!successSave)
						return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_ServiceModeSave);

					// ConfigManager receives the same model instance that was saved, keeping
					// runtime state equal to the stored state.
					_agent.ConfigManager.Update_UstawieniaAgenta(agentSettingsModel);
					

					// Entering service mode switches the lamp and sound off. Leaving it does not
					// switch them back on here.
					if (serviceMode)
					{
						_agent.Sterownik.Lampa_Set(false);
						_agent.Sterownik.Dzwiek_Set(false);
					}
				}

				// The requested value is returned, which matches the stored value whether or not a
				// write happened.
				return this.CreateResponse(HttpStatusCode.OK, serviceMode);
			}
			catch (Exception e)
			{
				return HandleApiException(e);
			}
		}


		/// <summary>
		/// Pobiera konfigurację kanałów.
		/// </summary>
		/// <returns></returns>
		[Route("channels-get")]
		[HttpPost]
		public IActionResult Konfiguracja_Kanalow_Get()
		{
			try
			{
				var agentSettings = _agent.AgentDAL.UstawieniaAgenta_Get();

				if (agentSettings == null)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_ChannelsConfigurationNotFound);

				var viewModel = agentSettings.ToEvvitorAPIViewModel();

				return this.CreateResponse(HttpStatusCode.OK, viewModel);
			}
			catch (Exception e)
			{
				return HandleApiException(e);
			}
		}


		/// <summary>
		/// Zapis konfiguracji kanałów pomiarowych.
		/// </summary>
		/// <returns></returns>
		[Route("channels-save")]
		[HttpPost]
		public IActionResult Konfiguracja_Kanalow_Save([FromBody] AgentUstawieniaViewModel viewModel)
		{
			try
			{
				if (!AllowSettingsChange())
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_InvalidLocalPassword);

				var agentSettings = _agent.AgentDAL.UstawieniaAgenta_Get();
				if (agentSettings == null)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_ChannelsConfigurationNotFound);

				// The channel configuration from the request is merged onto the loaded agent
				// settings, so the other fields of that record are saved with their current
				// values.
				agentSettings.FromEvvitorAPIViewModel(viewModel);
				var agentSettingsModel = agentSettings.ToEvvitorModel();

				bool successSaveAgentSettings = _agent.AgentDAL.UstawieniaAgenta_Save(agentSettingsModel);

				if (!successSaveAgentSettings)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_ChannelsConfigurationSave);

				_agent.ConfigManager.Update_UstawieniaAgenta(agentSettingsModel);
				// The flow-meter and temperature type update runs only after the new agent
				// settings have been handed to ConfigManager.
				_agent.ConfigManager.Update_TemperaturaPrzepływomierz_SetType();
				

				return this.CreateResponse(HttpStatusCode.OK, successSaveAgentSettings);
			}
			catch (Exception e)
			{
				return HandleApiException(e);
			}
		}


		/// <summary>
		/// Pobranie danych o trwającej autokalibracji dla kanału.
		/// </summary>
		/// <param name="parameters"> Numer kanału.</param>
		/// <returns></returns>
		[Route("autocalibration-get-for-channel")]
		[HttpPost]
		public IActionResult Autokalibracja_GetForChannel([FromBody] AutokalibracjaParametersViewModel parameters)
		{
			try
			{
				// The channel name is built by prefixing "M0"; for example, NumerKanalu 3 gives
				// "M03". The replacement and autocalibration saves build it the same way, so their
				// records are found by this lookup.
				string nazwaKanału = $"M0{parameters.NumerKanalu}";

				var dalModel = _agent.AgentDAL.UstawieniaMałże_GetByNazwaKanału(nazwaKanału);

				AutokalibracjaViewModel viewModel;

				// A channel with no stored record is not an error: the response carries only the
				// channel number, with every other field at its default.
				if (dalModel == null)
				{
					viewModel = new AutokalibracjaViewModel
					{
						NumerKanalu = parameters.NumerKanalu
					};
				}
				else
				{
					viewModel = dalModel.ToEvvitorAPIViewModel();
				}


				return this.CreateResponse(HttpStatusCode.OK, viewModel);
			}
			catch (Exception e)
			{
				return HandleApiException(e);
			}
		}


		/// <summary>
		/// Oznaczenie w bazie wymiany małża.
		/// </summary>
		/// <param name="parameters"> Numer kanału, którego małż jest wymieniany. </param>
		/// <returns></returns>
		[Route("clam-replacement-save")]
		[HttpPost]
		public IActionResult ClamReplacement_Save([FromBody] AutokalibracjaParametersViewModel parameters)
		{
			try
			{
				string nazwaKanału = $"M0{parameters.NumerKanalu}";

				// If the channel has no record yet, one is created, and DataUtworzenia is set only
				// in that case.
				var dalModel = _agent.AgentDAL.UstawieniaMałże_GetByNazwaKanału(nazwaKanału) ?? new UstawieniaMałże
				{
					NazwaKanału = nazwaKanału,
					DataUtworzenia = DateTime.Now
				};

				// The replacement date is overwritten on every call, so repeated calls move it
				// forward each time.
				dalModel.DataOstatniejWymianyOsobnika = DateTime.Now;
				dalModel.DataModyfikacji = DateTime.Now;

				var model = dalModel.ToEvvitorModel();

				bool successSave = _agent.AgentDAL.UstawieniaMałże_Save(model);

				if (!successSave)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_ClamReplacementSave);

				// The clam settings are reloaded in ConfigManager only after the save succeeded.
				_agent.ConfigManager.Update_UstawieniaMalze();

				return CreateResponse(HttpStatusCode.OK);
			}
			catch (Exception e)
			{
				return HandleApiException(e);
			}
		}


		/// <summary>
		/// Zapis parametrów autokalibracji kanału.
		/// </summary>
		/// <param name="viewModel"></param>
		/// <returns></returns>
		[Route("autocalibration-save")]
		[HttpPost]
		public IActionResult Autokalibracja_Save([FromBody] AutokalibracjaViewModel viewModel)
		{
			try
			{
				if (!AllowSettingsChange())
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_InvalidLocalPassword);

				string nazwaKanału = $"M0{viewModel.NumerKanalu}";

				var dalModel = _agent.AgentDAL.UstawieniaMałże_GetByNazwaKanału(nazwaKanału);

				// A missing channel record is created with matching creation and modification
				// times rather than rejected.
				if (dalModel == null)
				{
					dalModel = new UstawieniaMałże();
					dalModel.DataUtworzenia = DateTime.Now;
					dalModel.DataModyfikacji = dalModel.DataUtworzenia;
					dalModel.NazwaKanału = nazwaKanału;
				}

				// Agent settings are needed for the autocalibration duration and are loaded even
				// when the flag does not change.
				var agentSettings = _agent.AgentDAL.UstawieniaAgenta_Get();
				if (agentSettings == null)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_AgentsSettingsNotFound);

				// Update
				dalModel.NazwaKanału = $"M0{viewModel.NumerKanalu}";

				bool czyTrwałaAutokalibracja = dalModel.CzyTrwaAutokalibracja;
				// Dates change only when the flag actually switches, so sending "start" again
				// while autocalibration is running does not restart it. Example: with a duration
				// of 24 hours, starting at 10:00 sets the end to 10:00 the next day.
				if (czyTrwałaAutokalibracja != viewModel.CzyTrwaAutokalibracja)
				{
					//Jeżeli user uruchomił autokalibracje.
					if (viewModel.CzyTrwaAutokalibracja == true)
					{
						//Ustalenie daty rozpoczęcia oraz zakończenia.
						dalModel.DataRozpoczęciaAutokalibracji = DateTime.Now;
						dalModel.DataZakończeniaAutokalibracji = dalModel.DataRozpoczęciaAutokalibracji!.Value.AddHours(agentSettings.CzasTrwaniaAutokalibracjiWGodzinach);
					}
					else
					{
						// Stopping clears both dates, so a stopped channel carries no leftover
						// start or end time.
						dalModel.DataRozpoczęciaAutokalibracji = null;
						dalModel.DataZakończeniaAutokalibracji = null;
					}

					dalModel.CzyTrwaAutokalibracja = viewModel.CzyTrwaAutokalibracja;
				}
				// The modification time is stamped even when the autocalibration flag is
				// unchanged.
				dalModel.DataModyfikacji = DateTime.Now;

				var model = dalModel.ToEvvitorModel();

				bool successSave = _agent.AgentDAL.UstawieniaMałże_Save(model);

				if (!successSave)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_AutocalibrationSave);

				_agent.ConfigManager.Update_UstawieniaMalze();


				return CreateResponse(HttpStatusCode.OK);
			}
			catch (Exception e)
			{
				return HandleApiException(e);
			}
		}


		/// <summary>
		/// Pobiera dane do zakładki "Bezpieczeństwo i dane" w "Ustawienia".
		/// </summary>
		/// <returns></returns>
		[Route("data-settings-get")]
		[HttpPost]
		public IActionResult Dane_Ustawienia_Get()
		{
			try
			{
				// Reports the directory of the entry assembly, that is, where the running agent
				// process was started from.
				string assemblyLocation = Path.GetDirectoryName(Assembly.GetEntryAssembly()!.Location);

				// CzasStartu is formatted with milliseconds after a colon (yyyy-MM-dd
				// HH:mm:ss:fff), and the version comes from the executing assembly.
				var viewModel = new AgentDataForSettingsViewModel
				{
					SciezkaLokalna = assemblyLocation,
					CzasStartu = string.Format("{0:yyyy-MM-dd HH:mm:ss:fff}", System.Diagnostics.Process.GetCurrentProcess().StartTime),
					WersjaAgenta = Assembly.GetExecutingAssembly().GetName().Version!.ToString(),
					IdentyfikatorAgenta = Environment.MachineName,
					PortKomunikacyjny = _agent.Sterownik.ComPort,
					AdresIpLokalny = _agent.ConfigManager.GetLocalIpAddress(),
					AdresIpPubliczny = Obrovio.Common.ApplicationContext.Current.CurrentUser.ClientIp,
					DataUtworzeniaAgenta = string.Empty
				};

				return this.CreateResponse(HttpStatusCode.OK, viewModel);
			}
			catch (Exception e)
			{
				return HandleApiException(e);
			}
		}


		/// <summary>
		/// Pobranie ustawień chmury.
		/// </summary>
		/// <returns></returns>
		[Route("cloud-and-local-settings-get")]
		[HttpPost]
		public IActionResult Chmura_Lokalne_Ustawienia_Get()
		{
			try
			{
				var dalModel = _agent.AgentDAL.UstawieniaAgenta_Get();

				if (dalModel == null)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_AgentsSettingsNotFound);

				// Only these four fields of the agent settings are exposed by this endpoint.
				var viewModel = new AgentCloudAndLocalSettingsViewModel
				{
					Id = dalModel.Id,
					LiczbaDniLokalnieTrzymanejHistorii = dalModel.LiczbaDniLokalnieTrzymanejHistorii,
					TrybPracyCloud = dalModel.TrybPracyCloud,
					CzasTrwaniaAutokalibracjiWGodzinach = dalModel.CzasTrwaniaAutokalibracjiWGodzinach
				};

				return this.CreateResponse(HttpStatusCode.OK, viewModel);
			}
			catch (Exception e)
			{
				return HandleApiException(e);
			}
		}


		/// <summary>
		/// Zapis ustawień chmury.
		/// </summary>
		/// <param name="viewModel"></param>
		/// <returns></returns>
		[Route("cloud-and-local-settings-save")]
		[HttpPost]
		public IActionResult Chmura_Lokalne_Ustawienia_Save([FromBody] AgentCloudAndLocalSettingsViewModel viewModel)
		{
			try
			{
				if (!AllowSettingsChange())
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_InvalidLocalPassword);

				var dalModel = _agent.AgentDAL.UstawieniaAgenta_Get();

				if (dalModel == null)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_AgentsSettingsNotFound);

				// This is true only on a switch from cloud mode on to off. For example, stored
				// true and requested false gives true, while requested true gives false in all
				// cases.
				bool shouldUpdateCloudModes = viewModel.TrybPracyCloud == false && dalModel.TrybPracyCloud == true;

				dalModel.TrybPracyCloud = viewModel.TrybPracyCloud;
				dalModel.LiczbaDniLokalnieTrzymanejHistorii = viewModel.LiczbaDniLokalnieTrzymanejHistorii;
				dalModel.CzasTrwaniaAutokalibracjiWGodzinach = viewModel.CzasTrwaniaAutokalibracjiWGodzinach;
				dalModel.DataModyfikacji = DateTime.Now;

				var model = dalModel.ToEvvitorModel();

				bool success = _agent.AgentDAL.UstawieniaAgenta_Save(model);

				if (!success)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_CloudAndLocalSettingsSave);

				_agent.ConfigManager.Update_UstawieniaAgenta(model);
				if(shouldUpdateCloudModes)
				{
					// The cloud call is waited on synchronously, after the local save and the
					// ConfigManager update. If it throws, the settings are already stored, and the
					// error handler's response is returned instead of 200.
					_agent.CloudClient.SaveTrybPracyCloud(viewModel.TrybPracyCloud).GetAwaiter().GetResult(); // Ewentualnie jeżeli chce ktoś na backendie wiedzieć o zmianie trybu pracy wysyłamy dane o zmianie.
				}

				return this.CreateResponse(HttpStatusCode.OK, success);
			}
			catch (Exception e)
			{
				return HandleApiException(e);
			}
		}



		/// <summary>
		/// Zmiana hasła lokalnego.
		/// </summary>
		/// <param name="newLocalPassword"></param>
		/// <returns></returns>
		[Route("change-local-password")]
		[HttpPost]
		public IActionResult ChangeLocalPassword([FromBody] AgentsLocalPasswordViewModel newLocalPassword)
		{
			try
			{
				// Pierw sprawdzamy czy hasło nowe zgadza się, jeżeli nie to nie ma sensu robić zapytania do bazy danych.
				if (!newLocalPassword.CheckIfPasswordsAreEqualOrNull())
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_DifferentLocalPasswords);

				// The header check or the body check is chosen by the current service mode, and
				// either result is handled the same way below.
				bool localPasswordVerified = IsServiceModeOn()
											 ? CheckLocalPasswordFromRequestHeader() // Jeżeli jesteśmy w trybie serwisowym to sprawdzamy czy request header próbuje wprowadzić prawidłowe hasło, i wprowadza najpewniej zmianę hasła z aplikacji mobilnej.
											 : CheckLocalPassword(newLocalPassword.Password); // Jeżeli nie jesteśmy w trybie serwisowym, to request header nie będzie przeszukiwany, i należy sprawdzić przesłane hasło w view modelu requesta. 

				if (!localPasswordVerified)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_InvalidLocalPassword);

				var dalModel = _agent.AgentDAL.UstawieniaAgenta_Get();

				// Only the output of Helper.Hash256ToHexadecimalFormat for the new password is
				// written to HasłoLokalne.
				dalModel.HasłoLokalne = Helper.Hash256ToHexadecimalFormat(newLocalPassword.NewPassword);
				dalModel.DataModyfikacji = DateTime.Now;

				var model = dalModel.ToEvvitorModel();

				bool saveSettingsIsSuccess = _agent.AgentDAL.UstawieniaAgenta_Save(model);

				if (!saveSettingsIsSuccess)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_LocalPasswordSave);

				// ConfigManager is updated after the save, so later password checks can use the
				// new hash.
				_agent.ConfigManager.Update_UstawieniaAgenta(model);

				return CreateResponse(HttpStatusCode.OK);
			}
			catch (Exception e)
			{
				return HandleApiException(e);
			}
		}
	}
}
