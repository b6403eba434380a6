<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleQuery.master" Inherits="BraraRia.SalesQuote.XLJGB_PLDRQuery" %>
<%-- 线缆销售报价价格表: the search form of XLBJD_PLDRList.aspx (按材料清单导入). Changing the model, the specification,
     their exact-match boxes or the factory rebuilds the structure-table list (cbxJGCZB). --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="QueryTalbe" runat="server">
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="lblXLXHID" runat="server" Text="型号" /></asp:TableCell>
    <asp:TableCell><gt:gtTextBox ID="txtXLXHID" runat="server" AutoPostBack="true" OnTextChanged="txtXLXHID_OnTextChanged" /></asp:TableCell>
    <asp:TableCell ID="TableCell3" runat="server"><gt:gtCheckBox ID="chkXLXHIDJQPP" runat="server" Text="型号精确匹配" AutoPostBack="true" OnCheckedChanged="chkXLXHIDJQPP_OnCheckedChanged" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="lblXLGGID" runat="server" Text="规格" /></asp:TableCell>
    <asp:TableCell><gt:gtTextBox ID="txtXLGGID" runat="server" AutoPostBack="true" OnTextChanged="txtXLGGID_OnTextChanged" /></asp:TableCell>
    <asp:TableCell ID="TableCell2" runat="server"><gt:gtCheckBox ID="chkXLGGIDJQPP" runat="server" Text="规格精确匹配" AutoPostBack="true" OnCheckedChanged="chkXLGGIDJQPP_OnCheckedChanged" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel4" runat="server" Text="产品目录" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtComboBox ID="cbxCPMLID" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="lblST" runat="server" Text="标准" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtComboBox ID="cbxST" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="lblBZMC" runat="server" Text="标准名称" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtTextBox ID="txtBZMC" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel1" runat="server" Text="电压等级" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtComboBox ID="cbxDYDJID" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel5" runat="server" Text="工艺分类所属工厂" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtComboBox ID="cbxGYFLSSGC" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cbxGYFLSSGC_OnCheckedChanged" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel2" runat="server" Text="结构尺重表" /></asp:TableCell>
    <asp:TableCell ColumnSpan="2"><gt:gtCheckedDropDownList ID="cbxJGCZB" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell ID="TableCell1" runat="server" ColumnSpan="3"><gt:gtCheckBox ID="chkFJDDZB" runat="server" Text="非加点对照表" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell ID="TableCell4" runat="server" ColumnSpan="3"><gt:gtCheckBox ID="chkJCXFDZBZ" runat="server" Text="仅查询非定制标准" /></asp:TableCell>
  </asp:TableRow>
</asp:Table>
</asp:Content>
