<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleQuery.master" Inherits="BraraRia.SalesQuote.XLBJD_CLCBQuery" %>
<%-- 线缆销售报价单表价 display options for XLBJD_CLCBInfo.aspx (query fields of CableQuoteFieldSet; controls whose ID is not
     prefix + field name name theirs with QueryField). txtJGBLX shows ISJGE: "N" (not a JGE price list) hides 展示基价组成. --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="QueryTalbe" runat="server">
  <asp:TableRow>
    <asp:TableCell ID="TableCell2" runat="server"><gt:gtCheckBox ID="chkXSFBJYY" runat="server" Text="显示负表价原因" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell ID="TableCell1" runat="server"><gt:gtCheckBox ID="chkZSBJZC" runat="server" Text="展示表价组成" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell ID="lblZSJJZC" runat="server"><gt:gtCheckBox ID="chkZSJJZC" runat="server" Text="展示基价组成" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell ID="TableCell3" runat="server"><gt:gtCheckBox ID="chkBXSCLCB" runat="server" Text="显示材料成本" QueryField="XSCLCB" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow ID="tbrXSGYBZ" runat="server">
    <asp:TableCell ID="TableCell4" runat="server"><gt:gtCheckBox ID="chkXSGYBZ" runat="server" Text="显示工艺备注" QueryField="GYBZ" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel3" runat="server" Text="价格表类型" /><gt:gtTextBox ID="txtJGBLX" runat="server" QueryField="ISJGE" ReadOnly="true" Width="40px" /></asp:TableCell>
  </asp:TableRow>
</asp:Table>
</asp:Content>
