/*
 * Represents one node in a tree of items: each item links to a parent, shares the parent's WPlace,
 * can be shown as a TreeNode and a ListViewItem whose Tag points back to it, and owns child items
 * and open forms. Init joins an item to its parent and reports it to WPlace. Forms are created by
 * reflection from ItemFormTypes, kept one per class in ItemForms, and closed on the main form's
 * thread through FormClose. Deletion works bottom-up: children first, then the item's own forms,
 * then its node, list item and parent link.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Runtime.Remoting;

namespace GALVONOR.WP
{
	public class dfItem
	{
		/// <summary>
		/// Set by Init or OnNew; WPlace is copied from the parent in both, so a root item must get
		/// its WPlace some other way.
		/// </summary>
		public dfItem Parent=null;
		public dfWPlace WPlace=null;
		public TreeNode TNode;
		public ListViewItem LItem;
		public dfItemType ItemType;
		public dfItemDefaultAction DefaultAction;
		
		public virtual string id { get; set; }
		public virtual Guid guid { get; set; }
		/// <summary>
		/// GetTextDsp falls back to id when m_text is null or empty, e.g. id "a1" with text ""
		/// shows "a1".
		/// </summary>
		public virtual string TextDsp {get {return GetTextDsp();} }
		protected string m_text = "";
		public virtual string GetTextDsp(){
			if(m_text==null || m_text == ""){
				return id;
			}else{
				return m_text;
			}
		}
		
		public virtual string Text {
			get{ return m_text; }
			// Setting Text refreshes the tree node, list item and every open form's caption
			// through UpdateView.
			set{ m_text = value; UpdateView(); }
		}
		
		public virtual int ImageIndex { get; set; }
		public virtual int ImageIndexSelected { get; set; }
		public virtual int ImageIndexState { get; set; }
		
		public virtual bool CanCopy { get; set; }
		public virtual bool CanCut { get; set; }
		public virtual bool CanDelete { get; set; }
		public virtual bool CanEdit { get; set; }
		public virtual bool CanRename { get; set; }
		public virtual bool CanRefresh { get; set; }
		public virtual bool CanOpen { get; set; }
		public virtual bool CanInfo { get; set; }
		
		public dfItems Items = new dfItems();
		
		public dfNamedClasses ItemFormTypes = new dfNamedClasses();
		public dfNamedClasses ItemCreateNewTypes = new dfNamedClasses();
		public dfVerbs ItemVerbs = new dfVerbs();
		public dfItemForms ItemForms = new dfItemForms();
		
		/// <summary>
		/// An index of -1 means no image for the node or list item.
		/// </summary>
		public dfItem(){
			ImageIndex = -1;
			ImageIndexSelected = -1;
			ImageIndexState = -1;
			
		}

		~dfItem(){
		}

		/// <summary>
		/// The IndexOf check keeps a repeated Init from adding the item to the parent's Items
		/// twice. WPlace is told about the item only when a parent is given.
		/// </summary>
		public virtual void Init( dfItem inParent ){
			Parent = inParent;
			if(inParent!=null){
				WPlace = inParent.WPlace;
				if(inParent.Items.IndexOf(this)<0){
					inParent.Items.Add(this);
				}
				WPlace.OnItemItit(this);
			}
		}

		/// <summary>
		/// The node gets the raw Text, not TextDsp, so an item with empty text shows an empty node
		/// until UpdateView runs.
		/// </summary>
		public virtual void Init( dfItem inParent, TreeNode inNode ){
			Init(inParent);
			TNode = inNode;
			inNode.Tag = this;
			TNode.Text = Text;
		}

		public virtual void Init( dfItem inParent, ListViewItem inLvItem ){
			Init(inParent);
			LItem = inLvItem;
			LItem.Tag = this;
			LItem.Text = Text;
		}
		
		public virtual bool CanPaste( dfItems inItems ){
			return false;
		}		
		
		/// <summary>
		/// Sets Parent and WPlace without joining the parent's Items; returning false makes
		/// OnCreateNewClick drop the new item before Init.
		/// </summary>
		public virtual bool OnNew( dfItem inProjectedParent ){
			Parent = inProjectedParent;
			if(Parent!=null) WPlace = Parent.WPlace;
			return true;
		}
		
		public virtual bool OnEdit(){
			return true;
		}
		
		public virtual void OnDelete(){
			CleanUpChildren();
			// FormClose removes the form from ItemForms on success, so the count shrinks. If any
			// form, or a child's, refuses to close, deletion stops and the node, list item and
			// parent link stay in place.
			if(Items.Count>0) return;
			while(ItemForms.Count>0){
				if(!FormClose(ItemForms[ItemForms.Count-1])) return;
			}
			if(TNode!=null) TNode.Remove();
			if(LItem!=null) LItem.Remove();
			if(Parent!=null) Parent.Items.Remove(this);
			WPlace.OnItemDeleted(this);
		}
		
		public virtual void CleanUpChildren(){
			// Always takes index 0 because each child's OnDelete removes it from this list; a child
			// that stays (a form of it refused to close) stops the loop.
			while(Items.Count>0){
				dfItem child = Items[0];
				child.OnDelete();
				if(Items.Count>0 && Items[0]==child) return;
			}
		}
		
		public virtual bool OnRefresh(){
			CleanUpChildren();
			BuildChildren();
			return true;
		}
		
		public virtual void BuildChildren(){
			// Only items already in Items with type itFolder get a new node under TNode, so TNode
			// must be set.
			foreach(dfItem it in Items.FindAll(delegate(dfItem i){return i.ItemType==dfItemType.itFolder;})){
				it.Init(this, TNode.Nodes.Add(it.Text));
			}
		}
		
		public virtual void CommandExecute(string inCommand, string inPrm, object[] args){
		}
		
		/// <summary>
		/// A null argument picks the first entry of ItemFormTypes. An existing form is reused when
		/// its runtime full type name equals ClassName, so each class has at most one open form per
		/// item.
		/// </summary>
		public virtual void FormShow(dfNamedClass inNamedClass){
			if(inNamedClass==null & ItemFormTypes.Count>0){
				inNamedClass = ItemFormTypes[0];
			}
			dfItemForm win = null;
			foreach(dfItemForm itfrm in ItemForms){
				if(itfrm.GetType().FullName == inNamedClass.ClassName){
					win = itfrm;
					break;
				}
			}
			
			if(win==null){
				ObjectHandle handle = Activator.CreateInstance(inNamedClass.AssemblyName,  inNamedClass.ClassName);
				win = (dfItemForm)handle.Unwrap();
				
				// Item is set before the form is registered and shown, because the form's Load and
				// SetChanged reach WPlace through Item.
				win.Item = this;
				win.Text = inNamedClass.TextDsp;
				ItemForms.Add(win);
				OnFormCreated(win);
				WPlace.FormAdd( win );
			}else{
				OnFormShow(win);
				WPlace.FormShow( win );
			}
		}
		
		public virtual void OnFormCreated(dfItemForm inForm){
		}
		
		public virtual void OnFormShow(dfItemForm inForm){
		}

		public virtual void OnFormClosed(dfItemForm inForm){
		}
		
		public virtual void FormRefresh(dfItemForm inForm){
		}

		private void OpenFormClick(object sender, EventArgs e){
			foreach(dfNamedClass netype in ItemFormTypes){
				// Matches the clicked menu entry by its text, so with two form types of equal
				// TextDsp the first one wins.
				if(((ToolStripItem)sender).Text==netype.TextDsp){
					FormShow( netype );
					break;
				}
			}
		}

		private delegate void CloseFormCallback(object sender, CloseFormCallbackEventArgs e);

		/// <summary>
		/// Carries the result back out of the delegate run by Invoke.
		/// </summary>
		private class CloseFormCallbackEventArgs:EventArgs{
			public dfItemForm Form = null;
			public bool retsult = true;
			public CloseFormCallbackEventArgs(dfItemForm inForm){
				Form = inForm;
			}
		}

		/// <summary>
		/// Any exception from dfOnClose or Close returns false and leaves the form registered in
		/// WPlace and ItemForms. The form's Parent is put back as it was before Close.
		/// </summary>
		private void CloseFormCallbackLand(object sender, CloseFormCallbackEventArgs e){
			e.retsult = true;
			try{
				e.Form.dfOnClose();
				Control pr = e.Form.Parent;
				e.Form.Close();
				e.Form.Parent = pr;
			}catch{
				e.retsult = false;
				return;
			}
			WPlace.FormRemove( e.Form );
			ItemForms.Remove(e.Form);
			OnFormClosed(e.Form);
		}

		public bool FormClose(dfItemForm inForm){
			if(inForm.dfOnCloseQuery()){
				CloseFormCallbackEventArgs args = new CloseFormCallbackEventArgs(inForm);
				// Control.Invoke waits for the callback to finish, so retsult holds its outcome
				// when read on the next line.
				WPlace.MainForm.Invoke(new CloseFormCallback(CloseFormCallbackLand),this,args);
				return args.retsult;
			}
			// A form that refuses in dfOnCloseQuery is left open, and the caller sees false.
			return false;
		}
		
		public virtual void BuildMenu(ToolStripMenuItem menuItem){
			menuItem.DropDownItems.Clear();
			menuItem.Enabled = false;
			foreach(dfNamedClass netype in ItemFormTypes){
				if(netype.Enabled){
					// Enabled form types come first, then visible verbs; a verb's FlagFunc sets
					// the entry's enabled state once, when the menu is built.
					menuItem.DropDownItems.Add(netype.TextDsp, null, this.OpenFormClick);
				}
			}
			foreach(dfVerb vb in ItemVerbs){
				if(vb.Visible){
					if(vb.FlagFunc!=null){
						menuItem.DropDownItems.Add(vb.TextDsp, null, vb.Handler).Enabled = vb.FlagFunc();
					}else{
						menuItem.DropDownItems.Add(vb.TextDsp, null, vb.Handler);
					}
				}
			}
		}
		
		public virtual void BuildMenuCreateNew(ToolStripMenuItem menuItem){
			menuItem.DropDownItems.Clear();
			menuItem.Enabled = false;
			foreach(dfNamedClass netype in this.ItemCreateNewTypes){
				if(netype.Enabled){
					menuItem.DropDownItems.Add(netype.TextDsp, null, this.OnCreateNewClick);
				}
			}
		}

		private void OnCreateNewClick(object sender, EventArgs e){
			foreach(dfNamedClass nc in this.ItemCreateNewTypes){
				if(((ToolStripItem)sender).Text==nc.TextDsp){
					ObjectHandle handle = Activator.CreateInstance(nc.AssemblyName,  nc.ClassName);
					dfItem item = (dfItem)handle.Unwrap();
					if(!item.OnNew( this ))break;
					// The new item gets an empty node, and the tree selects it right after.
					item.Init( this, TNode.Nodes.Add("") );
					TNode.TreeView.SelectedNode = item.TNode;
					break;
				}
			}
		}
		
		/// <summary>
		/// Only "id" and "text" are handled; other names are ignored. "text" goes through the Text
		/// setter, so the view updates.
		/// </summary>
		public virtual void SetParam( string inPrmName, string inPrmValue ){
			switch(inPrmName){
				case "id":
					id = inPrmValue;
					break;
				case "text":
					Text = inPrmValue;
					break;
			}
		}

		public virtual void UpdateView(){
			if(TNode!=null){
				TNode.ImageIndex = ImageIndex;
				TNode.SelectedImageIndex = ImageIndexSelected;
				TNode.StateImageIndex = ImageIndexState;
				TNode.Text = this.TextDsp;
			}
			if(LItem!=null){
				LItem.ImageIndex = ImageIndex;
				// ListViewItem has no selected-image index, so only two indexes are copied.
				LItem.StateImageIndex = ImageIndexState;
				LItem.Text = this.TextDsp;
			}
			foreach(dfItemForm frm in ItemForms){
				// The caption goes to the form's host control, not the form itself.
				frm.Parent.Text = TextDsp;
			}
		}
		
		/// <summary>
		/// Asks children depth-first and stops at the first one that returns false.
		/// </summary>
		public virtual bool CloseQuery(){
			foreach(dfItem item in Items){
				if(!item.CloseQuery()) return false;
			}
			return true;
		}
		
		public virtual byte[] GetInfoPage(){
			return new byte[0];
		}
	}
}
