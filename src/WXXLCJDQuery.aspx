<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleQuery.master" Inherits="BraraRia.SalesQuote.WXXLCJDQuery" %>
<%-- 线缆销售价格表查价单: the search form of WXXLCJDList.aspx. --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="QueryTable" runat="server">
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel2" runat="server" Text="查价编号" /></asp:TableCell>
    <asp:TableCell><gt:gtTextBox ID="txtCJBH" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel4" runat="server" Text="人员工号" /></asp:TableCell>
    <asp:TableCell><gt:gtComboBox ID="cbxGH" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel6" runat="server" Text="所属区域" /></asp:TableCell>
    <asp:TableCell><gt:gtComboBox ID="cbxSSQY" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel7" runat="server" Text="查价会员" /></asp:TableCell>
    <asp:TableCell><gt:gtComboBox ID="cbxHY" runat="server" QueryField="CJHY" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel3" runat="server" Text="查价日期始" /></asp:TableCell>
    <asp:TableCell><gt:gtDateTimeTextBox ID="datCJRQS" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel1" runat="server" Text="查价日期止" /></asp:TableCell>
    <asp:TableCell><gt:gtDateTimeTextBox ID="datCJRQZ" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel5" runat="server" Text="状态" /></asp:TableCell>
    <asp:TableCell><gt:gtComboBox ID="cbxZT" runat="server" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel8" runat="server" Text="导入标志" /></asp:TableCell>
    <asp:TableCell><gt:gtComboBox ID="cbxDRBZ" runat="server" /></asp:TableCell>
  </asp:TableRow>
</asp:Table>
</asp:Content>
