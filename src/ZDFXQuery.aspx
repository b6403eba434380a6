<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleQuery.master" Inherits="BraraRia.SalesQuote.ZDFXQuery" %>
<%-- The query page of ZDFXList.aspx (QuoteCollisionFilter). Each input is found by the query field it fills: prefix (txt,
     cbx, dat, chk) plus the field name, or the QueryField attribute where the field name differs from the ID. The two
     hidden boxes carry the caller's lock flag (SFYXXG) and the collision reasons the settings enable (ZDYY). --%>
<asp:Content ID="ContentMain" ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="QueryTalbe" runat="server" Width="100%">
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel3" runat="server" Text="报价单号(被撞)：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="3"><gt:gtTextBox ID="txtBZBJDH" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel7" runat="server" Text="撞单类型：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="3"><gt:gtCheckedDropDownList ID="cbxZDLX" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel1" runat="server" Text="报价单号(撞出)：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="3"><gt:gtTextBox ID="txtZCBJDH" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel10" runat="server" Text="流程状态：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="3"><gt:gtCheckedDropDownList ID="cbxWFState" runat="server" QueryField="STATE" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="lblJ" runat="server" Text="近" /></asp:TableCell>
    <asp:TableCell><gt:gtNumTextBox ID="txtND" runat="server" DecimalPlaces="1" Width="60px" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtLabel ID="lblN" runat="server" Text="年" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel2" runat="server" Text="报价日期始：" /></asp:TableCell>
    <asp:TableCell><gt:gtDateTimeTextBox ID="datBJRQS" runat="server" /></asp:TableCell>
    <asp:TableCell><gt:gtLabel ID="GtLabel4" runat="server" Text="报价日期止：" /></asp:TableCell>
    <asp:TableCell><gt:gtDateTimeTextBox ID="datBJRQZ" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel5" runat="server" Text="客户：" /></asp:TableCell>
    <asp:TableCell><gt:gtTextBox ID="txtKH" runat="server" /></asp:TableCell>
    <asp:TableCell><gt:gtLabel ID="GtLabel11" runat="server" Text="客户联系人：" /></asp:TableCell>
    <asp:TableCell><gt:gtTextBox ID="txtKHLXR" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel13" runat="server" Text="客户电话：" /></asp:TableCell>
    <asp:TableCell><gt:gtTextBox ID="txtKHDH" runat="server" /></asp:TableCell>
    <asp:TableCell><gt:gtLabel ID="GtLabel6" runat="server" Text="项目：" /></asp:TableCell>
    <asp:TableCell><gt:gtTextBox ID="txtXM" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel8" runat="server" Text="销售员：" /></asp:TableCell>
    <asp:TableCell><gt:gtTextBox ID="txtTXY" runat="server" /></asp:TableCell>
    <asp:TableCell><gt:gtLabel ID="GtLabel12" runat="server" Text="报价分类：" /></asp:TableCell>
    <asp:TableCell><gt:gtComboBox ID="cbxBJFL" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="tdBAXMKH" runat="server">
    <asp:TableCell><gt:gtLabel ID="lblBAXMKH" runat="server" Text="备案项目客户：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="3"><gt:gtTextBox ID="txtBAXMKH" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="tdBACKRQ" runat="server">
    <asp:TableCell><gt:gtLabel ID="lblBACKRQ" runat="server" Text="备案参考日期：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="3"><gt:gtDateTimeTextBox ID="datBACKRQ" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="tdBAXMXSY" runat="server">
    <asp:TableCell><gt:gtLabel ID="lblBAXMTXY" runat="server" Text="备案项目销售员：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="3"><gt:gtTextBox ID="txtBAXMTXY" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel9" runat="server" Text="不校验：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="3"><gt:gtCheckedDropDownList ID="chkBJY" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel14" runat="server" Text="排序优先级：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="3"><gt:gtCheckedDropDownList ID="chkPXYXJ" runat="server" ShowValue="false" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell />
    <asp:TableCell><gt:gtCheckBox ID="chkPCXTBJD" runat="server" Text="排除相同报价单" /></asp:TableCell>
    <asp:TableCell><gt:gtCheckBox ID="chkBJRQDX" runat="server" Text="报价日期倒序" /></asp:TableCell>
    <asp:TableCell><gt:gtCheckBox ID="chkYFK" runat="server" Text="已反馈" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="lblSFYXXG" runat="server" Text="允许修改" /></asp:TableCell>
    <asp:TableCell><gt:gtTextBox ID="HidBJDSFYXXG" runat="server" QueryField="SFYXXG" /></asp:TableCell>
    <asp:TableCell><gt:gtLabel ID="lblZDYY" runat="server" Text="撞单种类" /></asp:TableCell>
    <asp:TableCell><gt:gtTextBox ID="HidZDYY" runat="server" QueryField="ZDYY" /></asp:TableCell>
  </asp:TableRow>
</asp:Table>
</asp:Content>
