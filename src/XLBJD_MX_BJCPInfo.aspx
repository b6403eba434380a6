<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleCard.master" Inherits="BraraRia.SalesQuote.XLBJD_MX_BJCPInfo" %>
<%-- 批量设置标准: pick the scope (ticked lines or the whole quote) and a cable standard; 确定 (btnOK_Click) asks, then
     writes both into the quote card's hidden fields and clicks its refresh (btnRefreshPLTZBZ). Class in
     XLBJD_MX_BJCP_Info.aspx.cs. --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="ContentTable" runat="server">
  <asp:TableRow>
    <asp:TableCell>
      <gt:gtToolButton ID="ConfirmButton" runat="server" Text="确定" OnClick="btnOK_Click" />
      <gt:gtToolButton ID="CancelButton" runat="server" Text="取消" OnClick="btnQX_Click" />
    </asp:TableCell>
  </asp:TableRow>
  <asp:TableRow>
    <asp:TableCell>
      <table>
        <tr id="ScopeRow" runat="server">
          <td><gt:gtLabel ID="ScopeLabel" runat="server" Text="调价范围" /></td>
          <td><gt:gtComboBox ID="ScopeComboBox" runat="server" ShowValue="false" /></td>
        </tr>
        <tr id="StandardRow" runat="server">
          <td><gt:gtLabel ID="StandardLabel" runat="server" Text="线缆标准" /></td>
          <td><gt:gtComboBox ID="StandardComboBox" runat="server" /></td>
        </tr>
        <tr id="CustomerCodeRow" runat="server">
          <td><gt:gtLabel ID="CustomerCodeLabel" runat="server" Text="客户物料编码" /></td>
          <td><gt:gtTextBox ID="CustomerCodeTextBox" runat="server" /></td>
        </tr>
      </table>
    </asp:TableCell>
  </asp:TableRow>
</asp:Table>
</asp:Content>
