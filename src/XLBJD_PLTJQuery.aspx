<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleQuery.master" Inherits="BraraRia.SalesQuote.XLBJD_PLTJQuery" %>
<%-- The filter of XLBJD_PLTJList.aspx (CableQuoteBatchFilter). Each input is found by the query field it fills: prefix
     (txt, cbx, chk) plus the field name, or the QueryField attribute where the field name differs from the ID. The optional
     rows (package, limit price, formula, history price) are shown by InitControls from the quote category. --%>
<asp:Content ID="ContentMain" ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="QueryTalbe" runat="server" Width="100%">
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel9" runat="server" Text="报价单号：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtTextBox ID="txtBJDID" runat="server" ReadOnly="true" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel4" runat="server" Text="产品用途：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtCheckedDropDownList ID="drpCPYT" runat="server" QueryField="CPYT" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel5" runat="server" Text="芯线结构：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtTextBox ID="txtXLJGID" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel10" runat="server" Text="规格：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtTextBox ID="txtXLGG" runat="server" QueryField="XLGGID" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="trJMBGS" runat="server">
    <asp:TableCell><gt:gtLabel ID="GtLabel11" runat="server" Text="截面比公式：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtTextBox ID="txtJMBGS" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel6" runat="server" Text="主芯截面范围始：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtNumTextBox ID="txtZJMS" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel7" runat="server" Text="主芯截面范围止：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtNumTextBox ID="txtZJMZ" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel1" runat="server" Text="报价数量始：" /></asp:TableCell>
    <asp:TableCell><gt:gtNumTextBox ID="txtBJSLS" runat="server" /></asp:TableCell>
    <asp:TableCell><gt:gtLabel ID="lblBJSLS" runat="server" Text="" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel2" runat="server" Text="报价数量止：" /></asp:TableCell>
    <asp:TableCell><gt:gtNumTextBox ID="txtBJSLZ" runat="server" /></asp:TableCell>
    <asp:TableCell><gt:gtLabel ID="lblBJSLZ" runat="server" Text="" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel3" runat="server" Text="报价金额始：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtNumTextBox ID="txtBJJES" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel8" runat="server" Text="报价金额止：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtNumTextBox ID="txtBJJEZ" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="trLSBJS" runat="server">
    <asp:TableCell><gt:gtLabel ID="GtLabel12" runat="server" Text="历史表价始：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtNumTextBox ID="txtLSBJS" runat="server" QueryField="DJS" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="trLSBJZ" runat="server">
    <asp:TableCell><gt:gtLabel ID="GtLabel13" runat="server" Text="历史表价止：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtNumTextBox ID="txtLSBJZ" runat="server" QueryField="DJZ" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="trBH" runat="server">
    <asp:TableCell><gt:gtLabel ID="lblBH" runat="server" Text="包号：" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtCheckedDropDownList ID="cbxBH" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="trXJBJ" runat="server">
    <asp:TableCell />
    <asp:TableCell ColumnSpan="2"><gt:gtCheckBox ID="chkJTZCEWF" runat="server" Text="仅显示限价与报价差额为负" QueryField="XJBJCEWF" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell />
    <asp:TableCell ColumnSpan="2"><gt:gtCheckBox ID="chkXTBJCP" runat="server" Text="相同报价产品" /></asp:TableCell>
  </asp:TableRow>
</asp:Table>
</asp:Content>
