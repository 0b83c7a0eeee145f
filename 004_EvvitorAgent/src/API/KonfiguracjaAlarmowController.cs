/*
 * Serves POST endpoints that read and save three groups of alarm settings: closing alarms and
 * death alarms, each kept per Stopien, and "other" alarms, kept as one record. Read endpoints load
 * DAL records and map them to API view models. Save endpoints all follow the same order. They
 * check AllowSettingsChange, load the existing record, apply the request onto it, convert it with
 * ToEvvitorModel and save it. Only after a successful save do they refresh the matching
 * ConfigManager state. Missing records and failed saves return 400 with a specific ApiError, and
 * exceptions go to HandleApiException.
 */
using Microsoft.AspNetCore.Mvc;
using Evvitor.Agent.DAL.Model;
using Evvitor.API.ViewModels;
using Evvitor.Controller;
using Evvitor.Enums;
using System.Net;
using System.Linq;
using Evvitor.Agent.DAL;

namespace Evvitor.Agent.API
{
	/// <summary>
	/// Konfiguracja alarmów.
	/// </summary>
	[ApiController]
	[Route("api/alarms-configuration")]
	public class KonfiguracjaAlarmowController : EvvitorApiController
	{
		public KonfiguracjaAlarmowController() : base() { }

		/// <summary>
		/// Pobranie ustawień alarmu zamknięcia.
		/// </summary>
		/// <returns></returns>
		[Route("close-settings-get")]
		[HttpPost]
		public IActionResult AlarmyZamkniecia_Ustawienia_Get()
		{
			try
			{
				// Returns the whole list of closing-alarm settings; only a null list counts as not
				// found, so an empty list still gives 200 with an empty array.
				var alarmList = _agent.AgentDAL.UstawieniaAlarmówZamknięcia_Get();

				if (alarmList == null)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_ClosingAlarmsSettingsNotFound);

				// Select is lazy, so each record is mapped only when the sequence is enumerated
				// for the response.
				var viewModels = alarmList.Select(a => a.ToEvvitorAPIViewModel());

				return this.CreateResponse(HttpStatusCode.OK, viewModels);
			}
			catch(Exception e)
			{
				return HandleApiException(e);
			}
		}

        /// <summary>
        /// Zapis ustawień alarmu zamknięcia.
        /// </summary>
        /// <returns></returns>
        [Route("close-settings-save")]
		[HttpPost]
		public IActionResult AlarmyZamkniecia_Ustawienia_Save([FromBody] UstawieniaAlarmZamknieciaViewModel viewModel)
		{
			try
			{
				// The permission check runs before any database read, so a refused request never
				// touches stored settings.
				if (!AllowSettingsChange())
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_InvalidLocalPassword);

				// Only an existing row for the requested Stopien can be updated; an unknown
				// Stopien is rejected with 400 rather than creating a new row.
				var dalModel = _agent.AgentDAL.UstawieniaAlarmówZamknięcia_GetByStopien(viewModel.Stopien);

				if (dalModel == null)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_ClosingAlarmsSettingsNotFound);

				// The request is applied onto the loaded record, and that merged record is what
				// gets converted and saved.
				dalModel.FromViewModel(viewModel);
				var model = dalModel.ToEvvitorModel();

				bool success = _agent.AgentDAL.UstawieniaAlarmówZamknięcia_SaveByStopien(model);

				if (!success)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_ClosingAlarmsSettingsSave);

				// Runtime configuration is refreshed only after the save succeeded. Lamp and sound
				// handling is updated just for the single level that changed, passed as a
				// one-element list.
				_agent.ConfigManager.Update_UstawieniaAlarmówZamknięcia();
				_agent.ConfigManager.Update_LampaDzwiek(RodzajAlarmu.ZamknięcieMałż, new List<byte> { viewModel.Stopien });
				

				// By this point success can only be true, so a 200 response always carries true.
				return this.CreateResponse(HttpStatusCode.OK, success);
			}
			catch (Exception e)
			{
				return HandleApiException(e);
			}
		}

		/// <summary>
		/// Pobranie ustawień alarmu obumarcia.
		/// </summary>
		/// <returns></returns>
		[Route("death-settings-get")]
		[HttpPost]
		public IActionResult AlarmyObumarcia_Ustawienia_Get()
		{
			try
			{
				var alarmList = _agent.AgentDAL.UstawieniaAlarmówObumarcia_Get();

				if (alarmList == null)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_DeathAlarmsSettingsNotFound);

				var viewModels = alarmList.Select(a => a.ToEvvitorAPIViewModel());

				return this.CreateResponse(HttpStatusCode.OK, viewModels);
			}
			catch(Exception e)
			{
				return HandleApiException(e);
			}
		}

		/// <summary>
		/// Zapis ustawień alarmu obumarcia.
		/// </summary>
		/// <returns></returns>
		[Route("death-settings-save")]
		[HttpPost]
		public IActionResult AlarmyObumarcia_Ustawienia_Save([FromBody] UstawieniaAlarmObumarciaViewModel viewModel)
		{
			try
			{
				if (!AllowSettingsChange())
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_InvalidLocalPassword);


				// Same lookup rule as closing alarms: the Stopien must already exist in the
				// death-alarm settings.
				var dalModel = _agent.AgentDAL.UstawieniaAlarmówObumarcia_GetByStopien(viewModel.Stopien);

				if (dalModel == null)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_DeathAlarmsSettingsNotFound);

				dalModel.FromViewModel(viewModel);
				var model = dalModel.ToEvvitorModel();

				bool success = _agent.AgentDAL.UstawieniaAlarmówObumarcia_SaveByStopien(model);

				if (!success)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_DeathAlarmsSettingsSave);

				// Refresh order mirrors the closing-alarm save: reload the settings first, then
				// update lamp and sound for the changed level only.
				_agent.ConfigManager.Update_UstawieniaAlarmówObumarcia();
				_agent.ConfigManager.Update_LampaDzwiek(RodzajAlarmu.ObumarcieMałż, new List<byte> { viewModel.Stopien });



				return this.CreateResponse(HttpStatusCode.OK, success);
			}
			catch (Exception e)
			{
				return HandleApiException(e);
			}
		}

		/// <summary>
		/// Pobranie ustawień pozostałych alarmów.
		/// </summary>
		/// <returns></returns>
		[Route("other-settings-get")]
		[HttpPost]
		public IActionResult AlarmyInne_Ustawienia_Get()
		{
			try
			{
				// Other alarms are a single record, so this returns one view model rather than a
				// list.
				var dalModel = _agent.AgentDAL.UstawieniaAlarmówInnych_Get();

				if (dalModel == null)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_OtherAlarmsSettingsNotFound);


				var viewModel = dalModel.ToEvvitorAPIViewModel();

				return this.CreateResponse(HttpStatusCode.OK, viewModel);
			}
			catch (Exception e)
			{
				return HandleApiException(e);
			}
		}

		/// <summary>
		/// Zapis ustawień pozostałych alarmów.
		/// </summary>
		/// <returns></returns>
		[Route("other-settings-save")]
		[HttpPost]
		public IActionResult AlarmyInne_Ustawienia_Save([FromBody] UstawieniaAlarmInneViewModel viewModel)
		{
			try
			{
				if (!AllowSettingsChange())
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_InvalidLocalPassword);


				// The save works on the same single record, with no key taken from the request.
				var dalModel = _agent.AgentDAL.UstawieniaAlarmówInnych_Get();
				if (dalModel == null)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_OtherAlarmsSettingsNotFound);

				dalModel.FromViewModel(viewModel);
				var model = dalModel.ToEvvitorModel();

				bool success = _agent.AgentDAL.UstawieniaAlarmówInnych_Save(model);


				if (!success)
					return CreateEnumErrorResponse(HttpStatusCode.BadRequest, ApiError.Error_OtherAlarmsSettingsSave);

				// Unlike the closing and death saves, the saved model is passed straight to
				// ConfigManager, and no lamp or sound update follows.
				_agent.ConfigManager.Update_UstawieniaAlarmówInnych(model);


				return this.CreateResponse(HttpStatusCode.OK, success);
			}
			catch (Exception e)
			{
				return HandleApiException(e);
			}
		}
	}
}
