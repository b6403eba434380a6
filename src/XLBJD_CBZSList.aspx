<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleGrid.master" Inherits="BraraRia.SalesQuote.CostTraceList" %>
<%-- 成本追溯 of one quoted product (non-JGE price lists; class CostTraceList). A price link in the grid (shown when TZCLHQ
     and CANEDIT are Y) calls CellClick, which fills the material fields and clicks 调整价格 (btnTZJG_Click). --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<script type="text/javascript">
function CellClick(bjclid, bjclmc, wlxx) {
    document.getElementById('<%= txtBJCLID.ClientID %>').value = bjclid;
    document.getElementById('<%= MaterialNameField.ClientID %>').value = bjclmc;
    document.getElementById('<%= MaterialInfoField.ClientID %>').value = (wlxx == '&nbsp;' ? '' : wlxx);
    document.getElementById('<%= AdjustPriceButton.ClientID %>').click();
    return false;
}
</script>
<asp:Table ID="AddTable" runat="server">
  <asp:TableRow>
    <asp:TableCell>
      报价产品：<asp:LinkButton ID="ProductCodeLink" runat="server" OnClick="lblBJCP_Click" />
      <gt:gtLabel ID="PricedProductLabel" runat="server" Visible="false" />
      <gt:gtLabel ID="CompositeRateLabel" runat="server" Visible="false" />
    </asp:TableCell>
    <asp:TableCell>
      <gt:gtLabel ID="MaterialCostLabel" runat="server" Text="材料成本" />
      <gt:gtNumTextBox ID="MaterialCostBox" runat="server" ReadOnly="true" Width="100px" />
      <gt:gtLabel ID="UnitLabel" runat="server" />
      <gt:gtButton ID="AdjustPriceButton" runat="server" Text="调整价格" OnClick="btnTZJG_Click" style="display:none" />
      <gt:gtButton ID="RefreshPriceButton" runat="server" Text="刷新" OnClick="btnRefreshCLHQTZ_Click" style="display:none" />
    </asp:TableCell>
  </asp:TableRow>
</asp:Table>
<gt:gtGridView ID="grdContentGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="100" Width="100%">
  <Columns>
    <gt:gtGridView_Column DataField="XLJGCZBLM_BJCLID" HeaderText="报价材料" />
    <gt:gtGridView_Column DataField="XLXSBJCL_BJCLMC" HeaderText="材料名称" />
    <gt:gtGridView_Column DataField="XLXSBJCL_BJHQ" HeaderText="报价行情" />
    <gt:gtGridView_Column DataField="WLXX" HeaderText="物料" />
    <gt:gtGridView_Column DataField="CLJG" HeaderText="材料价格(元/Kg)" />
    <gt:gtGridView_Column DataField="CLSL" HeaderText="材料用量(Kg)" />
    <gt:gtGridView_Column DataField="px0" HeaderText="px0" />
    <gt:gtGridView_Column DataField="SHL" HeaderText="损耗率(%)" />
    <gt:gtGridView_Column DataField="CLJGBL" HeaderText="价格比例" />
    <gt:gtGridView_Column DataField="CLCB" HeaderText="材料成本" />
  </Columns>
</gt:gtGridView>
<asp:HiddenField ID="txtBJCLID" runat="server" />
<asp:HiddenField ID="MaterialNameField" runat="server" />
<asp:HiddenField ID="MaterialInfoField" runat="server" />
</asp:Content>
