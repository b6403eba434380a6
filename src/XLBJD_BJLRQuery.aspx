<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleQuery.master" Inherits="BraraRia.SalesQuote.XLBJD_BJLRQuery" %>
<%-- The options of XLBJD_BJLRList.aspx (PriceDiffQueryDefs): summary mode (required), details, subtotals, the purchased
     subtotal. No ID here carries its field's name, so each input names its field in the QueryField attribute. --%>
<asp:Content ID="ContentMain" ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="QueryTalbe" runat="server" Width="100%">
  <asp:TableRow>
    <asp:TableCell><gt:gtLabel ID="GtLabel2" runat="server" Text="汇总方式：" /></asp:TableCell>
    <asp:TableCell><gt:gtComboBox ID="SummaryModeBox" runat="server" ShowValue="false" QueryField="HZFS" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell />
    <asp:TableCell ID="TableCell1" runat="server"><gt:gtCheckBox ID="ShowDetailCheck" runat="server" Text="显示明细" QueryField="XSMX" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell />
    <asp:TableCell ID="TableCell2" runat="server"><gt:gtCheckBox ID="ShowSubtotalCheck" runat="server" Text="显示小计" QueryField="XSXJ" /></asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell />
    <asp:TableCell ID="TableCell3" runat="server"><gt:gtCheckBox ID="PurchasedSubtotalCheck" runat="server" Text="外购小计" QueryField="WGXJ" /></asp:TableCell>
  </asp:TableRow>
</asp:Table>
</asp:Content>
