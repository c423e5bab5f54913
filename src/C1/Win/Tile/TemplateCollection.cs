using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.ObjectModel;

namespace C1.Win.Tile
{
	/// <summary>
	/// Represents the collection of the templates in the parent <see cref="C1.Win.Tile.C1TileControl"/>.
	/// </summary>
	public class TemplateCollection : Collection<Template>
	{
		C1TileControl _tileControl;

		internal TemplateCollection(C1TileControl tileControl)
		{
			_tileControl = tileControl;
		}

		/// <summary>
		/// Gets the <see cref="Template"/> with the specified name.
		/// If there are several templates in the collection with the same name, the last one will be returned.
		/// </summary>
		/// <param name="name">The name of the template to return.</param>
		/// <returns>The <see cref="Template"/> which name matches the specified name. If there is no such template, the method returns null.</returns>
		public Template this[string name]
		{
			get
			{
				int index = this.IndexOf(name);
				return index < 0 ? null : this[index];
			}
		}

		/// <summary>
		/// Determines whether the collection contains a templates with the specified name.
		/// </summary>
		/// <param name="name">The name of the template to locate.</param>
		/// <returns>True if the collection contains a template with the specified name; otherwise false.</returns>
		public bool Contains(string name)
		{
			if (name != null)
			{
				IList<Template> items = Items;
				for (int i = 0; i < items.Count; i++)
					if (name.Equals(items[i].Name)) return true;
			}
			return false;
		}

		/// <summary>
		/// Searches for a template with the specified name and returns the zero-based index of last occurrence.
		/// </summary>
		/// <param name="name">The name of the template to locate.</param>
		/// <returns>The zero-based index of the last occurrence of the template with the specified name within the collection, if found; otherwise, -1.</returns>
		public int IndexOf(string name)
		{
			if (name != null)
			{
				IList<Template> items = Items;
				for (int i = items.Count - 1; i >= 0; i--)
					if (name.Equals(items[i].Name)) return i;
			}
			return -1;
		}

		/// <summary>
		/// Removes the last Template with the specified name.
		/// </summary>
		/// <param name="name">The name of the template to remove.</param>
		/// <returns>
		///	True if the Template is successfully removed of the collection; false if the collection doesn't contain a Template with the specified name.
		/// </returns>
		public bool Remove(string name)
		{
			int index = this.IndexOf(name);
			if (index < 0) return false;
			this.RemoveItem(index);
			return true;
		}

		/// <summary>
		/// Removes all templates from the collection. Optionally, the templates are disposed.
		/// </summary>
		/// <param name="dispose">True to dispose templates, false to just remove them.</param>
		public void Clear(bool dispose)
		{
			if (dispose)
			{
				int count = Count;
				if (count > 0)
				{
					// Every tile in every group drops its template first, so no tile is left
					// pointing at a template that is about to be disposed.
					GroupCollection groups = _tileControl.Groups;
					for (int i = 0; i < groups.Count; i++)
					{
						TileCollection tiles = groups[i].Tiles;
						for (int j = 0; j < tiles.Count; j++) tiles[j].Template = null;
					}

					Template[] items = new Template[count];
					Items.CopyTo(items, 0);

					Clear();

					for (int i = 0; i < count; i++)
					{
						Template template = items[i];
						// Detach from the control before Dispose.
						template._SetTileControl(null);
						template.Dispose();
					}
				}
			}
			else Clear();
		}

		/// <summary>
		/// Internal. Inserts a template into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which template should be inserted.</param>
		/// <param name="template">The template to insert.</param>
		protected override void InsertItem(int index, Template template)
		{
			if (template == null) throw new ArgumentNullException("template");
			// A template owned by another control throws before the list changes. The same
			// control is allowed.
			if (template.TileControl != null && template.TileControl != _tileControl) TileHelper.ThrowAlreadyAddedException("Template");

			base.InsertItem(index, template);
			SetTemplateParent(template);
		}

		/// <summary>
		/// Internal. Replaces the template at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the template to replace.</param>
		/// <param name="template">The new template for the specified index.</param>
		protected override void SetItem(int index, Template template)
		{
			if (template == null) throw new ArgumentNullException("template");
			if (template.TileControl != null && template.TileControl != _tileControl) TileHelper.ThrowAlreadyAddedException("Template");

			// There is no check that the template differs from the one already in the slot, and
			// the outgoing template is not detached here.
			base.SetItem(index, template);
			SetTemplateParent(template);
		}

		void SetTemplateParent(Template template)
		{
			template._SetTileControl(_tileControl);

			// Designer naming happens only when the control is sited and the template is not yet
			// sited.
			if (template.Site == null && _tileControl.Site != null)
			{
				IContainer container = _tileControl.Site.Container;
				if (container != null) container.Add(template, TileHelper.UniqueComponentName(container, template.RawName));
			}
		}
	}
}
