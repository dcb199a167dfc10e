// Stand-in for DevExpress' ASP.NET controls (grid, date box, callback panel): only the members the pages and their markup use; a client call becomes a postback to the control.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public static class ClientObject
    {
        // Writes window[ClientID] with the control's client methods and its cp* properties.
        public static void Render(HtmlTextWriter writer, Control control, IDictionary<string, object> properties)
        {
            control.Page.ClientScript.GetPostBackEventReference(control, string.Empty);
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> p in properties)
                if (p.Value != null) values[p.Key] = p.Value;
            JavaScriptSerializer json = new JavaScriptSerializer();
            writer.Write("<script type=\"text/javascript\">(function(){var u=" + json.Serialize(control.UniqueID)
                + ",o=window[" + json.Serialize(control.ClientID) + "]=" + json.Serialize(values)
                + ";function p(a){__doPostBack(u,a);}o.PerformCallback=function(a){p('CB:'+a);};"
                + "o.AddNewRow=function(){p('NEW');};o.StartEditRow=function(i){p('EDIT:'+i);};"
                + "o.UpdateEdit=function(){p('UPDATE');};o.CancelEdit=function(){p('CANCEL');};"
                + "o.ApplyFilter=function(){p('FILTER');};})();</script>");
        }
    }
}

namespace DevExpress.Web.ASPxClasses
{
    public class CallbackEventArgsBase : EventArgs
    {
        public CallbackEventArgsBase(string parameter) { Parameter = parameter; }
        public string Parameter { get; private set; }
    }

    public class CustomJSPropertiesEventArgs : EventArgs
    {
        public CustomJSPropertiesEventArgs(Dictionary<string, object> properties) { Properties = properties; }
        public Dictionary<string, object> Properties { get; private set; }
    }
}

namespace DevExpress.Web.Data
{
    public class ASPxDataInsertingEventArgs : CancelEventArgs
    {
        public ASPxDataInsertingEventArgs(OrderedDictionary newValues) { NewValues = newValues; }
        public OrderedDictionary NewValues { get; private set; }
    }

    public class ASPxDataUpdatingEventArgs : ASPxDataInsertingEventArgs
    {
        public ASPxDataUpdatingEventArgs(OrderedDictionary newValues, OrderedDictionary keys) : base(newValues) { Keys = keys; }
        public OrderedDictionary Keys { get; private set; }
    }
}

namespace DevExpress.Web.ASPxCallbackPanel
{
    using DevExpress.Web.ASPxClasses;

    public class ASPxCallbackPanel : Panel, IPostBackEventHandler
    {
        public event EventHandler<CallbackEventArgsBase> Callback;
        public event EventHandler<CustomJSPropertiesEventArgs> CustomJSProperties;

        /// <summary>
        /// The whole page is rebuilt and rendered again for each callback here, whereas the
        /// DevExpress panel sends back only its own contents.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument.StartsWith("CB:") && Callback != null)
                Callback(this, new CallbackEventArgsBase(eventArgument.Substring(3)));
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            Dictionary<string, object> properties = new Dictionary<string, object>();
            if (CustomJSProperties != null) CustomJSProperties(this, new CustomJSPropertiesEventArgs(properties));
            ClientObject.Render(writer, this, properties);
        }
    }
}

namespace DevExpress.Web.ASPxEditors
{
    public class ASPxDateEdit : WebControl, IPostBackDataHandler
    {
        public string EditFormatString
        {
            get { return (string)ViewState["Format"] ?? "d"; }
            set { ViewState["Format"] = value; }
        }

        // A DateTime, or null while the box is empty.
        public object Value
        {
            get { return ViewState["Value"]; }
            set { ViewState["Value"] = value == null || value as string == string.Empty ? null : (object)Convert.ToDateTime(value); }
        }

        public DateTime Date
        {
            get { return Value == null ? DateTime.MinValue : (DateTime)Value; }
            set { Value = value; }
        }

        public string Text
        {
            get { return Value == null ? string.Empty : Date.ToString(EditFormatString); }
            set
            {
                DateTime date;
                if (DateTime.TryParseExact(value, EditFormatString, null, System.Globalization.DateTimeStyles.None, out date) || DateTime.TryParse(value, out date))
                    Value = date;
                else
                    Value = null;
            }
        }

        public bool ClientEnabled
        {
            get { return ViewState["ClientEnabled"] == null || (bool)ViewState["ClientEnabled"]; }
            set { ViewState["ClientEnabled"] = value; }
        }

        /// <summary>
        /// Renders a bare text input with no drop-down calendar, unlike DevExpress's ASPxDateEdit,
        /// which opens a calendar pop-up.
        /// </summary>
        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Input; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            if (!ClientEnabled) writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (ClientEnabled) Text = postCollection[postDataKey];
            return false;
        }

        /// <summary>
        /// A changed date raises no event here; the DevExpress editor offers a DateChanged event.
        /// </summary>
        public void RaisePostDataChangedEvent() { }
    }
}

namespace DevExpress.Web.ASPxGridView
{
    using DevExpress.Web.ASPxClasses;
    using DevExpress.Web.Data;

    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameters) { Parameters = parameters; }
        public string Parameters { get; private set; }
    }

    public class ASPxGridViewClientJSPropertiesEventArgs : CustomJSPropertiesEventArgs
    {
        public ASPxGridViewClientJSPropertiesEventArgs(Dictionary<string, object> properties) : base(properties) { }
    }

    public class GridViewSettings
    {
        public bool ShowFilterRow { get; set; }
    }

    public class GridViewColumn
    {
        public GridViewColumn() { Visible = true; }
        public string Caption { get; set; }
        public bool Visible { get; set; }
    }

    // Shows New in its header and Edit in each row.
    public class GridViewCommandColumn : GridViewColumn { }

    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }

        [TemplateContainer(typeof(GridViewDataItemTemplateContainer)), PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate DataItemTemplate { get; set; }
    }

    public class GridViewDataTextColumn : GridViewDataColumn { }

    public class GridViewDataItemTemplateContainer : Control, IDataItemContainer, INamingContainer
    {
        public object DataItem { get; set; }
        public int DataItemIndex { get; set; }
        public int DisplayIndex { get { return DataItemIndex; } }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxGridView : WebControl, IPostBackEventHandler, INamingContainer
    {
        const int NotEditing = -1, NewRow = -2;
        readonly List<GridViewColumn> columns = new List<GridViewColumn>();
        readonly GridViewSettings settings = new GridViewSettings();
        readonly Dictionary<string, object> jsProperties = new Dictionary<string, object>();

        public event EventHandler<ASPxGridViewCustomCallbackEventArgs> CustomCallback;
        public event EventHandler<ASPxDataInsertingEventArgs> RowInserting;
        public event EventHandler<ASPxDataUpdatingEventArgs> RowUpdating;
        public event EventHandler<ASPxGridViewClientJSPropertiesEventArgs> CustomJSProperties;

        public object DataSource { get; set; }
        public string DataSourceID { get; set; }
        public string KeyFieldName { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<GridViewColumn> Columns { get { return columns; } }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewSettings Settings { get { return settings; } }

        public Dictionary<string, object> JSProperties { get { return jsProperties; } }

        public string FilterExpression
        {
            get { return (string)ViewState["Filter"] ?? string.Empty; }
            set { ViewState["Filter"] = value; }
        }

        DataTable Rows
        {
            get { return (DataTable)ViewState["Rows"]; }
            set { ViewState["Rows"] = value; }
        }

        int EditIndex
        {
            get { return ViewState["Edit"] == null ? NotEditing : (int)ViewState["Edit"]; }
            set { ViewState["Edit"] = value; }
        }

        public override void DataBind()
        {
            object data = DataSource;
            if (data == null && !string.IsNullOrEmpty(DataSourceID))
            {
                IDataSource source = (IDataSource)(NamingContainer.FindControl(DataSourceID) ?? Page.FindControl(DataSourceID));
                source.GetView(string.Empty).Select(DataSourceSelectArguments.Empty, delegate(System.Collections.IEnumerable result) { data = result; });
            }
            DataView view = data as DataView;
            DataSet set = data as DataSet;
            Rows = view != null ? view.ToTable() : set != null ? set.Tables[0] : (DataTable)data;
        }

        public void CancelEdit() { EditIndex = NotEditing; }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            if (ViewState["ShowFilterRow"] != null) settings.ShowFilterRow = (bool)ViewState["ShowFilterRow"];
        }

        protected override object SaveViewState()
        {
            ViewState["ShowFilterRow"] = settings.ShowFilterRow;
            return base.SaveViewState();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Bound to a data source: select again whenever the page has set its query.
            SqlDataSource sql = string.IsNullOrEmpty(DataSourceID) ? null : (SqlDataSource)(NamingContainer.FindControl(DataSourceID) ?? Page.FindControl(DataSourceID));
            if (sql != null && !string.IsNullOrEmpty(sql.SelectCommand)) DataBind();
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument.StartsWith("CB:"))
            {
                if (CustomCallback != null) CustomCallback(this, new ASPxGridViewCustomCallbackEventArgs(eventArgument.Substring(3)));
            }
            else if (eventArgument == "NEW") EditIndex = NewRow;
            else if (eventArgument.StartsWith("EDIT:")) EditIndex = int.Parse(eventArgument.Substring(5));
            else if (eventArgument == "CANCEL") CancelEdit();
            else if (eventArgument == "FILTER") FilterExpression = PostedFilter();
            else if (eventArgument == "UPDATE") Update();
        }

        string PostedFilter()
        {
            List<string> parts = new List<string>();
            foreach (GridViewDataColumn column in DataColumns())
            {
                string text = Page.Request.Form[UniqueID + "$f$" + column.FieldName];
                if (!string.IsNullOrEmpty(text))
                    parts.Add("Convert([" + column.FieldName + "], 'System.String') LIKE '%" + text.Replace("'", "''") + "%'");
            }
            return string.Join(" AND ", parts.ToArray());
        }

        void Update()
        {
            int editIndex = EditIndex;
            OrderedDictionary newValues = new OrderedDictionary();
            foreach (GridViewDataColumn column in DataColumns())
            {
                string text = Page.Request.Form[UniqueID + "$e$" + column.FieldName];
                newValues[column.FieldName] = string.IsNullOrEmpty(text) ? null : text;
            }
            CancelEventArgs args;
            if (editIndex == NewRow)
            {
                ASPxDataInsertingEventArgs inserting = new ASPxDataInsertingEventArgs(newValues);
                if (RowInserting != null) RowInserting(this, inserting);
                args = inserting;
            }
            else
            {
                OrderedDictionary keys = new OrderedDictionary();
                if (!string.IsNullOrEmpty(KeyFieldName)) keys[KeyFieldName] = Rows.Rows[editIndex][KeyFieldName];
                ASPxDataUpdatingEventArgs updating = new ASPxDataUpdatingEventArgs(newValues, keys);
                if (RowUpdating != null) RowUpdating(this, updating);
                args = updating;
            }
            if (!args.Cancel) CancelEdit();
        }

        IEnumerable<GridViewDataColumn> DataColumns()
        {
            foreach (GridViewColumn column in columns)
            {
                GridViewDataColumn data = column as GridViewDataColumn;
                if (data != null && !string.IsNullOrEmpty(data.FieldName)) yield return data;
            }
        }

        static string Format(object value)
        {
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                // Dates show as yyyy-MM-dd, plus time only when it is not midnight, whatever the
                // culture or column format; the DevExpress grid formats cells by the column's
                // display format and the current culture.
                return date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss");
            }
            return Convert.ToString(value);
        }

        string Link(string call, string text)
        {
            return "<a href=\"javascript:void(0)\" onclick=\"" + HttpUtility.HtmlAttributeEncode(ClientID + "." + call) + "\">" + text + "</a>";
        }

        // A row of text inputs named UniqueID$prefix$FieldName: the filter row ("f") or the edit row ("e").
        void RenderInputRow(HtmlTextWriter writer, string prefix, Func<string, object> value, string command, string onchange)
        {
            writer.Write("<tr class=\"" + (prefix == "f" ? "dxgvFilterRow" : "dxgvEditingRow") + "\">");
            foreach (GridViewColumn column in columns)
            {
                if (!column.Visible) continue;
                GridViewDataColumn data = column as GridViewDataColumn;
                writer.Write("<td>");
                if (column is GridViewCommandColumn)
                    writer.Write(command);
                else if (data != null && !string.IsNullOrEmpty(data.FieldName))
                    writer.Write("<input type=\"text\" name=\"" + UniqueID + "$" + prefix + "$" + data.FieldName + "\" value=\""
                        + HttpUtility.HtmlAttributeEncode(Format(value(data.FieldName))) + "\"" + onchange + " />");
                writer.Write("</td>");
            }
            writer.Write("</tr>");
        }

        void RenderEditRow(HtmlTextWriter writer, DataRow row)
        {
            RenderInputRow(writer, "e", field => row == null ? null : row[field], Link("UpdateEdit()", "Update") + " " + Link("CancelEdit()", "Cancel"), string.Empty);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            DataTable rows = Rows;
            writer.Write("<table id=\"" + ClientID + "\" class=\"dxgvTable\" border=\"1\" cellspacing=\"0\"><tr>");
            foreach (GridViewColumn column in columns)
                if (column.Visible)
                    writer.Write("<th>" + (column is GridViewCommandColumn ? Link("AddNewRow()", "New") : HttpUtility.HtmlEncode(column.Caption)) + "</th>");
            writer.Write("</tr>");
            if (settings.ShowFilterRow)
                RenderInputRow(writer, "f", field => Page.Request.Form[UniqueID + "$f$" + field], string.Empty, " onchange=\"" + ClientID + ".ApplyFilter()\"");
            if (EditIndex == NewRow) RenderEditRow(writer, null);
            if (rows != null)
            {
                DataView view = new DataView(rows);
                view.RowFilter = FilterExpression;
                // Every row that passes the filter is written on one page, with no pager and no
                // sorting by header click, unlike ASPxGridView, which pages rows (ten per page by
                // default) and sorts when a header is clicked.
                foreach (DataRowView item in view)
                {
                    int index = rows.Rows.IndexOf(item.Row);
                    if (index == EditIndex) { RenderEditRow(writer, item.Row); continue; }
                    writer.Write("<tr class=\"dxgvDataRow\">");
                    foreach (GridViewColumn column in columns)
                    {
                        if (!column.Visible) continue;
                        GridViewDataColumn data = column as GridViewDataColumn;
                        writer.Write("<td>");
                        if (column is GridViewCommandColumn)
                            writer.Write(Link("StartEditRow(" + index + ")", "Edit"));
                        else if (data != null && data.DataItemTemplate != null)
                        {
                            GridViewDataItemTemplateContainer container = new GridViewDataItemTemplateContainer();
                            container.DataItem = item;
                            container.DataItemIndex = index;
                            data.DataItemTemplate.InstantiateIn(container);
                            Controls.Add(container);
                            container.DataBind();
                            container.RenderControl(writer);
                        }
                        else if (data != null && !string.IsNullOrEmpty(data.FieldName))
                            writer.Write(HttpUtility.HtmlEncode(Format(item[data.FieldName])));
                        writer.Write("</td>");
                    }
                    writer.Write("</tr>");
                }
            }
            writer.Write("</table>");
            Dictionary<string, object> properties = new Dictionary<string, object>(jsProperties);
            if (CustomJSProperties != null) CustomJSProperties(this, new ASPxGridViewClientJSPropertiesEventArgs(properties));
            ClientObject.Render(writer, this, properties);
        }
    }
}
