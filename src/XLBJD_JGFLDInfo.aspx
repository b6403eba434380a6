<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleCard.master" Inherits="BraraRia.SalesQuote.XLBJD_JGFLDInfo" %>
<%-- 设置加工料/加工原料行情: the price breakdown of a processed material (加工料 = base material price x ratio + fee) or of a
     processing raw material; each 无税/含税 box converts to the other through the tax rate. 确认 (btnQR_Click) writes the
     working copy (V_XLXSBJDCLHQ/WLHQ) and refreshes the opener; 取消 closes. --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="tbl1" runat="server">
  <asp:TableRow>
    <asp:TableCell>
      <gt:gtToolButton ID="btnQR" runat="server" Text="确认" OnClick="btnQR_Click" />
      <gt:gtToolButton ID="btnQX" runat="server" Text="取消" OnClick="btnQX_Click" />
    </asp:TableCell>
  </asp:TableRow>
</asp:Table>
<table id="table2" runat="server">
  <tr>
    <td><gt:gtLabel ID="GtLabel4" runat="server" Text="加工原料" /></td>
    <td><gt:gtComboBox ID="cbxJGYLID" runat="server" Enabled="false" /></td>
    <td><gt:gtLabel ID="lblZZSL" runat="server" Text="增值税率" /></td>
    <td><gt:gtNumTextBox ID="txtJGLZZSL" runat="server" ReadOnly="true" /><gt:gtLabel ID="lblZZSLTag" runat="server" Text="%" /></td>
  </tr>
  <tr>
    <td><gt:gtLabel ID="GtLabel13" runat="server" Text="原料无税价格" /></td>
    <td><gt:gtNumTextBox ID="txtJCCLJG" runat="server" ReadOnly="true" /><gt:gtLabel ID="GtLabel14" runat="server" Text="元/Kg" /></td>
    <td><gt:gtLabel ID="GtLabel15" runat="server" Text="原料含税价格" /></td>
    <td><gt:gtNumTextBox ID="txtJCHSJG" runat="server" ReadOnly="true" /><gt:gtLabel ID="GtLabel16" runat="server" Text="元/Kg" /></td>
  </tr>
  <tr>
    <td><gt:gtLabel ID="GtLabel12" runat="server" Text="加工料" /></td>
    <td colspan="3"><gt:gtComboBox ID="cbxJGLID" runat="server" Enabled="false" /></td>
  </tr>
  <tr>
    <td><gt:gtLabel ID="lblWSJGF" runat="server" Text="无税加工费" /></td>
    <td><gt:gtNumTextBox ID="txtJGLWSJGF" runat="server" AutoPostBack="true" OnTextChanged="txtJGLWSJGF_OnTextChanged" /><gt:gtLabel ID="lblWSJGFRMB" runat="server" Text="元/Kg" /></td>
    <td><gt:gtLabel ID="lblHSJGF" runat="server" Text="含税加工费" /></td>
    <td><gt:gtNumTextBox ID="txtJGLHSJGF" runat="server" AutoPostBack="true" OnTextChanged="txtJGLHSJGF_OnTextChanged" /><gt:gtLabel ID="lblHSJGFRMB" runat="server" Text="元/Kg" /></td>
  </tr>
  <tr>
    <td><gt:gtLabel ID="GtLabel1" runat="server" Text="无税价格" /></td>
    <td><gt:gtNumTextBox ID="txtJGLCLJG" runat="server" ReadOnly="true" /><gt:gtLabel ID="GtLabel2" runat="server" Text="元/Kg" /></td>
    <td><gt:gtLabel ID="GtLabel3" runat="server" Text="含税价格" /></td>
    <td><gt:gtNumTextBox ID="txtJGLHSJG" runat="server" ReadOnly="true" /><gt:gtLabel ID="GtLabel5" runat="server" Text="元/Kg" /></td>
  </tr>
</table>
<table id="table3" runat="server">
  <tr>
    <td><gt:gtLabel ID="GtLabel7" runat="server" Text="增值税率" /></td>
    <td><gt:gtNumTextBox ID="txtJGYLZZSL" runat="server" ReadOnly="true" /><gt:gtLabel ID="GtLabel8" runat="server" Text="%" /></td>
  </tr>
  <tr>
    <td><gt:gtLabel ID="GtLabel6" runat="server" Text="无税价格" /></td>
    <td><gt:gtNumTextBox ID="txtJGYLCLJG" runat="server" AutoPostBack="true" OnTextChanged="txtJGYLCLJG_OnTextChanged" /><gt:gtLabel ID="GtLabel9" runat="server" Text="元/Kg" /></td>
  </tr>
  <tr>
    <td><gt:gtLabel ID="GtLabel10" runat="server" Text="含税价格" /></td>
    <td><gt:gtNumTextBox ID="txtJGYLHSJG" runat="server" AutoPostBack="true" OnTextChanged="txtJGYLHSJG_OnTextChanged" /><gt:gtLabel ID="GtLabel11" runat="server" Text="元/Kg" /></td>
  </tr>
</table>
</asp:Content>
