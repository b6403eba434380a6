<%@ Page Language="C#" MasterPageFile="~/stubs/MasterOperation.master" Inherits="BraraRia.SalesQuote.CableQuoteMaterialPriceListPage" %>
<%-- 调整物料行情 (class CableQuoteMaterialPriceListPage): the goods prices of the quote's goods-priced materials, in the
     user's working copy (V_XLXSBJDWLHQ). Editing a price converts its pair through the tax rate (grdSHD2_CalculateField);
     确定 (Master_OnOK) saves them; the buttons refresh them from purchase or list prices. --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
<asp:Table ID="CustomButton" runat="server">
  <asp:TableRow>
    <asp:TableCell>
      <gt:gtToolButton ID="BtnPurchasePriceRefresh" runat="server" Text="采购行情" OnClick="btnCGHQ_OnClick" />
      <gt:gtToolButton ID="BtnMaterialPriceRefresh" runat="server" Text="物料行情" OnClick="btnWLHQ_OnClick" />
    </asp:TableCell>
  </asp:TableRow>
</asp:Table>
<gt:gtPageControl ID="Tab" runat="server">
  <gt:gtPagePanel ID="PagePanelQuoteItems" runat="server" ToolTip="物料行情">
    <asp:UpdatePanel ID="UPSHD2" runat="server">
      <ContentTemplate>
        <gt:gtAjaxGridView ID="GridQuoteItems" runat="server" Width="100%" CanInsert="false" CanDelete="false"
            OnCalculateField="grdSHD2_CalculateField">
          <Columns>
            <gt:gtAjaxGridViewColumn DataField="XLXSBJCLWL_WLID" HeaderText="物料编码" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="WLMC" HeaderText="物料名称" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="XLXSBJCL_ZZSL" HeaderText="增值税率(%)" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="JGYBJCLXX" HeaderText="加工原料" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="JGYBJCLID_WSJG" HeaderText="原料无税价格" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="JGYBJCLID_HSJG" HeaderText="原料含税价格" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="WSJGF" HeaderText="无税加工费" EditType="FloatEdit" CalculateField="true" />
            <gt:gtAjaxGridViewColumn DataField="HSJGF" HeaderText="含税加工费" EditType="FloatEdit" CalculateField="true" />
            <gt:gtAjaxGridViewColumn DataField="WSJG" HeaderText="无税价格(元/Kg)" EditType="FloatEdit" CalculateField="true" />
            <gt:gtAjaxGridViewColumn DataField="HSJG" HeaderText="含税价格(元/Kg)" EditType="FloatEdit" CalculateField="true" />
            <gt:gtAjaxGridViewColumn DataField="V_XLXSBJDWLHQ_WHR" HeaderText="维护人" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="V_XLXSBJDWLHQ_WHSJ" HeaderText="维护时间" ReadOnly="true" />
          </Columns>
        </gt:gtAjaxGridView>
      </ContentTemplate>
    </asp:UpdatePanel>
  </gt:gtPagePanel>
</gt:gtPageControl>
</asp:Content>
