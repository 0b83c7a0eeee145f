/*
 * Serializable byte-backed kinds of CMS objects, from tree items and sites through mail, users,
 * galleries and attachments to the logistics, cash-box and reservation groups. Values run from 1
 * to 48 with no gaps, so zero matches no member and a byte holds them all.
 */
using System;

namespace Obrovio.CMS.Security
{
	[Serializable]
	public enum CmsObjectType : byte
	{
		TreeItem = 1,
		Site = 2,
		SiteMap = 3,
		EMail = 4,
		Newsletter = 5,
		AuditLogs = 6,
		Template = 7,
		Task = 8,
		GlobalVariables = 9,
		DocumentTemplate = 10,
		DashboardModule = 11,
		CustomStyleSheet = 12,
		User = 13,
		Gallery = 14,
		GalleryImage = 15,
		Attachment = 16,
		RecycleBin = 17,
		Workflow = 18,
		AttachmentsGroup = 19,
		Product = 20,
		ProductCategory = 21,
		FileSystemObject = 22,
		SessionsManager = 23,
		CmsMail = 24,
		SettingsManager = 25,
		ACLManager = 26,
		LiveChatMessage = 27,

		Contractors = 28,
		CashBoxes = 29,
		Documents = 30,

		// Logistics module
		SupplyOrders = 31,
		ClientsOrders = 32,
		ProductsRequests = 33,
		TransportRequests = 34,
		Reservations = 35,
		Reclamations = 36,
		Drivers = 37,
		Producers = 38,
		Stores = 39,
		Prices = 40,
		ProductsFinishes = 41,

		// Cash-boxes
		Salaries = 42,
		CashBoxOperations = 43,
		StoreDocuments = 44,

		// Reservations
		Replacements = 45,
		BankTransfers = 46,

		// CMS elements
		Form = 47,
		/// <summary>
		/// Takes the value after Form, so TemplateControl is 48; members added above it change
		/// nothing while Form stays explicitly 47.
		/// </summary>
		TemplateControl
	}
}
