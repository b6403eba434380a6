<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleGrid.master" Inherits="BraraRia.SalesQuote.XLBJD_JGECBZSList" %>
<%-- 成本追溯 of one quoted product for JGE price lists, read from the quote's stored costs (XLXSBJDCLCB). A price link
     (TZCLHQ and CANEDIT Y) calls CellClick, which fills the material fields and clicks 调整价格 (btnTZJG_Click). --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<script type="text/javascript">
function CellClick(bjclid, bjclmc, wlxx) {
    document.getElementById('<%= txtBJCLID.ClientID %>').value = bjclid;
    document.getElementById('<%= txtBJCLMC.ClientID %>').value = bjclmc;
    document.getElementById('<%= txtWLXX.ClientID %>').value = (wlxx == '&nbsp;' ? '' : wlxx);
    document.getElementById('<%= btnTZJG.ClientID %>').click();
    return false;
}
</script>
<asp:Table ID="AddTable" runat="server">
  <asp:TableRow>
    <asp:TableCell>
      报价产品：<asp:LinkButton ID="lblBJCP" runat="server" OnClick="lblBJCP_Click" />
    </asp:TableCell>
    <asp:TableCell>
      <gt:gtLabel ID="lblCLCB" runat="server" Text="材料成本" />
      <gt:gtNumTextBox ID="txtCLCB" runat="server" ReadOnly="true" Width="100px" />
      <gt:gtLabel ID="lblDW" runat="server" />
      <gt:gtButton ID="btnTZJG" runat="server" Text="调整价格" OnClick="btnTZJG_Click" style="display:none" />
      <gt:gtButton ID="btnRefreshCLHQTZ" runat="server" Text="刷新" OnClick="btnRefreshCLHQTZ_Click" style="display:none" />
    </asp:TableCell>
  </asp:TableRow>
</asp:Table>
<gt:gtGridView ID="grdContentGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="100" Width="100%">
  <Columns>
    <gt:gtGridView_Column DataField="BJCLID" HeaderText="报价材料" />
    <gt:gtGridView_Column DataField="BJCLMC" HeaderText="材料名称" />
    <gt:gtGridView_Column DataField="BJHQ" HeaderText="报价行情" />
    <gt:gtGridView_Column DataField="WLXX" HeaderText="物料" />
    <gt:gtGridView_Column DataField="CLJG" HeaderText="材料价格(元/Kg)" />
    <gt:gtGridView_Column DataField="CLSL" HeaderText="材料用量(Kg)" />
    <gt:gtGridView_Column DataField="px0" HeaderText="px0" />
    <gt:gtGridView_Column DataField="CLCB" HeaderText="材料成本" />
  </Columns>
</gt:gtGridView>
<asp:HiddenField ID="txtBJCLID" runat="server" />
<asp:HiddenField ID="txtBJCLMC" runat="server" />
<asp:HiddenField ID="txtWLXX" runat="server" />
</asp:Content>
