/*
 * Describes one entry of a document template: its position, its name, the resource it uses and the
 * name of the renderer type that handles it. The internal constructor builds an entry from stored
 * values and registers its id with the parent template. The public constructor creates a blank
 * entry that is not registered. Setters raise change events and set isModified only on a real
 * change, and GetResource loads the resource named by the entry's type and path.
 */
using System;
using System.ComponentModel;
using Obrovio.Common;
using Obrovio.CMS.Enums;
using Obrovio.CMS.Http;
using Obrovio.CMS.Resources;

namespace Obrovio.CMS.PDF
{
public class TemplateEntry : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private const String XmlEntryId = "EntrId";
		private const String XmlOrder = "Order";
		private const String XmlName = "Name";
		private const String XmlResourceType = "ResourceType";
		private const String XmlResourcePath = "ResourcePath";
		private const String XmlRendererTypeName = "RendererTypeName";
		private const String XmlOptions = "Options";

		private Int32? entryId;
		private Int32? templateDefinitionId;

		private String name;
		private Byte order;
		private ResourceType resourceType;
		private String resourcePath;
		private String rendererTypeName;

		private Boolean isModified;

		internal TemplateEntry(Int32 entryId, Byte order, String name, Byte resourceType, string resourcePath, string rendererTypeName, string options, TemplateDefinition parent)
		{
			// A null parent throws at RegisterEntry, and any byte value is accepted by the cast to
			// ResourceType.
			this.entryId = entryId;

			this.order = order;
			this.name = name;
			this.resourceType = (ResourceType)resourceType;
			this.resourcePath = resourcePath;
			this.rendererTypeName = rendererTypeName;
			
			TemplateDefinition = parent;
			Options = new EntryOptions();

			isModified = false;
			parent.RegisterEntry(this);
		}

		public TemplateEntry(TemplateDefinition parent)
		{
			// The entry is not added to parent.Entries or DBEntries here.
			TemplateDefinition = parent;
			Options = new EntryOptions();

			isModified = false;
		}

		/// <summary>
		/// Setting EntryId raises no change events and leaves isModified unchanged.
		/// </summary>
		public virtual Int32? EntryId
		{
			get { return entryId; }
			set { entryId = value; }
		}

		public TemplateDefinition TemplateDefinition { get; private set; }

		/// <summary>
		/// Gets or sets the Order of the Entry in relation to all Entries within a given Template.
		/// </summary>
		public virtual Byte Order
		{
			get { return order; }
			set
			{
				if (order != value)
				{
					OnPropertyChanging(XmlOrder);
					order = value;
					isModified = true;
					OnPropertyChanged(XmlOrder);
				}
			}
		}

		public virtual String Name
		{
			get { return name; }
			set
			{
				// Null or empty names are ignored, and other values pass through StringEx.Left
				// with a limit of 50. ResourcePath and RendererTypeName follow the same rules with
				// a limit of 250.
				if (name != value)
				{
					if (!String.IsNullOrEmpty(value))
					{
						OnPropertyChanging(XmlName);
						name = StringEx.Left(value, 50);
						isModified = true;
						OnPropertyChanged(XmlName);
					}
				}
			}
		}

		public virtual ResourceType ResourceType
		{
			get { return resourceType; }
			set
			{
				if (resourceType != value)
				{
					OnPropertyChanging(XmlResourceType);
					resourceType = value;
					isModified = true;
					OnPropertyChanged(XmlResourceType);
				}
			}
		}

		public virtual String ResourcePath
		{
			get { return resourcePath; }
			set
			{
				if (resourcePath != value)
				{
					if (!String.IsNullOrEmpty(value))
					{
						OnPropertyChanging(XmlResourcePath);
						resourcePath = StringEx.Left(value, 250);
						isModified = true;
						OnPropertyChanged(XmlResourcePath);
					}
				}
			}
		}

		public virtual String RendererTypeName
		{
			get { return rendererTypeName; }
			set
			{
				if (rendererTypeName != value)
				{
					if (!String.IsNullOrEmpty(value))
					{
						OnPropertyChanging(XmlRendererTypeName);
						rendererTypeName = StringEx.Left(value, 250);
						isModified = true;
						OnPropertyChanged(XmlRendererTypeName);
					}
				}
			}
		}

		public EntryOptions Options { get; set; }

		/// <summary>
		/// Copies every stored field, including the id, but keeps the current Options and parent,
		/// and clears isModified without raising events.
		/// </summary>
		internal void UpdateSelf(TemplateEntry newInstance)
		{
			name = newInstance.name;
			entryId = newInstance.entryId;
			order = newInstance.order;
			resourceType = newInstance.resourceType;
			resourcePath = newInstance.resourcePath;
			rendererTypeName = newInstance.rendererTypeName;
			isModified = false;

		}

		public event PropertyChangingEventHandler PropertyChanging;

		protected virtual void OnPropertyChanging(String propertyName)
		{
			PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(String propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public Object GetResource(IHttpContext httpContext)
		{
			// Passes the entry's type and path, with null for the two middle arguments.
			return Helper.GetResource(ResourceType, ResourcePath, null, null, httpContext);
		}

		/// <summary>
		/// True when RendererTypeName is non-empty; for example, an entry loaded with a null
		/// renderer name reports false.
		/// </summary>
		internal Boolean CanCreateInstance => (String.IsNullOrEmpty(RendererTypeName) == false);
	}
}
