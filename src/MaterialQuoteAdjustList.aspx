<%@ Page Language="C#" MasterPageFile="~/stubs/MasterOperation.master" Inherits="BraraRia.SalesQuote.MaterialQuoteAdjustList" %>
<%-- 调整材料行情: the user's working copy of the quote's material prices (V_XLXSBJDCLHQ/V_XLXSBJDWLHQ, made on first load).
     Editing 无税/含税价格 converts the other through the material's tax rate (grdSHD_CalculateField); 确定 (Master_OnOK)
     copies the prices back into the quote and recalculates it. Opened as MaterialQuoteAdjustList.aspx from the cost trace
     pages and the quote card. --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
<asp:Table ID="CustomButton" runat="server">
  <asp:TableRow>
    <asp:TableCell>
      <gt:gtToolButton ID="UpdateMaterialQuoteButton" runat="server" Text="更新行情" OnClick="btnUpdCLHQ_Click" OnMenuItemClick="btnUpdCLHQ_MenuItemClick">
        <Nodes>
          <gt:gtTreeNode Value="CGHQ" Text="采购行情" />
        </Nodes>
      </gt:gtToolButton>
      <gt:gtToolButton ID="SetProcessedMaterialButton" runat="server" Text="设置加工料行情" OnClick="btnSZHQ_Click" />
      <gt:gtToolButton ID="GoodsQuoteButton" runat="server" Text="物料行情" OnClick="btnWLHQ_Click" />
      <gt:gtToolButton ID="AdjustGoodsQuoteButton" runat="server" Text="调整物料行情" OnClick="btnTZWLHQ_Click" />
      <gt:gtButton ID="btnCallBack" runat="server" Text="刷新" OnClick="btnCallBack_Click" style="display:none" />
    </asp:TableCell>
  </asp:TableRow>
</asp:Table>
<asp:HiddenField ID="MaterialQuoteViewId" runat="server" />
<asp:HiddenField ID="GoodsQuoteViewId" runat="server" />
<gt:gtPageControl ID="Tab" runat="server">
  <gt:gtPagePanel ID="DetailPager" runat="server" ToolTip="材料行情">
    <asp:UpdatePanel ID="UPSHD" runat="server">
      <ContentTemplate>
        <gt:gtAjaxGridView ID="DetailGrid" runat="server" Width="100%" CanInsert="false" CanDelete="false"
            OnCalculateField="grdSHD_CalculateField" OnRowDataBound="Grid_RowDataBound">
          <Columns>
            <gt:gtAjaxGridViewColumn DataField="XLXSBJCL_BJCLID" HeaderText="报价材料" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="XLXSBJCL_BJCLMC" HeaderText="材料名称" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="XLXSBJCL_BJHQ" HeaderText="报价行情" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="XLXSBJCL_ZZSL" HeaderText="增值税率(%)" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="CLJG" HeaderText="无税价格(元/Kg)" EditType="FloatEdit" CalculateField="true" />
            <gt:gtAjaxGridViewColumn DataField="HSJG" HeaderText="含税价格(元/Kg)" EditType="FloatEdit" CalculateField="true" />
            <gt:gtAjaxGridViewColumn DataField="WSJGF" HeaderText="无税加工费" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="HSJGF" HeaderText="含税加工费" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="SYJGB_HSJG" HeaderText="适用价格表含税价格" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="SYF" HeaderText="使用" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="V_XLXSBJDCLHQ_WHR" HeaderText="维护人" ReadOnly="true" />
            <gt:gtAjaxGridViewColumn DataField="V_XLXSBJDCLHQ_WHSJ" HeaderText="维护时间" ReadOnly="true" />
          </Columns>
        </gt:gtAjaxGridView>
      </ContentTemplate>
    </asp:UpdatePanel>
  </gt:gtPagePanel>
</gt:gtPageControl>
</asp:Content>
