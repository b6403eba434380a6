<%@ Page Language="C#" MasterPageFile="~/stubs/MasterTreeGrid.master" Inherits="BraraRia.SalesQuote.XLBJD_PLTJList" %>
<%-- 批量调价: a quote's lines (BJDID) under the usage / catalogue / product tree. The batch menu (btnPLTJ) fills on its
     drop-down; the dialogs it opens write their result into the hidden fields below and click the matching refresh
     button (btnRefresh, btnRefreshBJSF ...), whose handler recalculates the lines. The grid keeps at most 12 columns of
     its own: InitGrid adds the factor, price and amount columns after them on first load. --%>
<asp:Content ID="ContentMain" ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="CustomButton" runat="server">
  <asp:TableRow>
    <asp:TableCell><gt:gtToolButton ID="btnPLTJ" runat="server" Text="批量调价" OnDropDown="btnPLTJ_OnDropDown" OnMenuItemClick="btnPLTJ_MenuItemClick" /></asp:TableCell>
    <asp:TableCell><gt:gtToolButton ID="btnPLSCMX" runat="server" Text="批量删除明细" OnClick="btnPLSCMX_Click" /></asp:TableCell>
    <asp:TableCell><gt:gtToolButton ID="btnGXBJCP" runat="server" Text="更新报价产品" OnClick="btnGXBJCP_Click" /></asp:TableCell>
  </asp:TableRow>
</asp:Table>
<div style="display:none">
<gt:gtButton ID="btnRefresh" runat="server" Text="" OnClick="btnRefresh_Click" />
<gt:gtButton ID="btnOnlyRefresh" runat="server" Text="" OnClick="btnOnlyRefresh_Click" />
<gt:gtButton ID="btnRefreshBJSF" runat="server" Text="" OnClick="btnRefreshBJSF_Click" />
<gt:gtButton ID="btnRefreshBJXF" runat="server" Text="" OnClick="btnRefreshBJXF_Click" />
<gt:gtButton ID="btnRefreshLJJCL" runat="server" Text="" OnClick="btnRefreshLJJCL_Click" />
<gt:gtButton ID="btnRefreshBJXJ" runat="server" Text="" OnClick="btnRefreshBJXJ_Click" />
</div>
<asp:HiddenField ID="txtPLSZYZList" runat="server" />
<asp:HiddenField ID="txtBJSF" runat="server" />
<asp:HiddenField ID="txtBJXF" runat="server" />
<asp:HiddenField ID="txtJMBGS" runat="server" />
<asp:HiddenField ID="txtTZZ" runat="server" />
<asp:HiddenField ID="txtPLSZAll" runat="server" />
<gt:gtGridView ID="grdContentGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true" PageSize="20" CheckBox="true" Width="100%">
<Columns>
<gt:gtGridView_Column DataField="XLXHID" HeaderText="型号" SortExpression="XLXHID" />
<gt:gtGridView_Column DataField="XLGGID" HeaderText="规格" SortExpression="XLGGID" />
<gt:gtGridView_Column DataField="XLBZID" HeaderText="标准" SortExpression="XLBZID" />
<gt:gtGridView_Column DataField="DYDJID" HeaderText="电压等级" SortExpression="DYDJID" />
<gt:gtGridView_Column DataField="JLDW" HeaderText="计量单位" />
<gt:gtGridView_Column DataField="XLXSBJDMX_BJCP" HeaderText="报价产品" SortExpression="XLXSBJDMX_BJCP" />
<gt:gtGridView_Column DataField="XLXSBJDMX_BJSL" HeaderText="数量" SortExpression="XLXSBJDMX_BJSL" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_JGBBJ" HeaderText="表价" SortExpression="XLXSBJDMX_JGBBJ" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_BJDHQCLCB" HeaderText="行情料价" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_CLCB" HeaderText="料价" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="XLXSBJDMX_JGBJJ" HeaderText="基价" ItemStyle-HorizontalAlign="Right" />
</Columns>
</gt:gtGridView>
</asp:Content>
