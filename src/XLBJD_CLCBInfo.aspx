<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleGrid.master" Inherits="BraraRia.SalesQuote.XLBJD_CLCBInfo" %>
<%-- 线缆销售报价单表价: material cost per quote line (XLXSBJDMX with XLXSBJDCLCB); display options through XLBJD_CLCBQuery.aspx.
     The first 7 grid columns are fixed here; GetSQLDataSet adds the rest on each query. --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="CustomButton" runat="server">
  <asp:TableRow>
    <asp:TableCell>
      <gt:gtToolButton ID="btnHSJJ" runat="server" Text="成本追溯" OnClick="btnHSJJ_Click" />
      <gt:gtToolButton ID="btnSJDC" runat="server" Text="数据导出" OnClick="btnSJDC_Click" />
      <gt:gtToolButton ID="btnHQDC" runat="server" Text="行情导出" OnClick="btnHQDC_Click" />
      <gt:gtButton ID="btnRefresh" runat="server" Text="刷新" OnClick="btnRefresh_Click" style="display:none" />
    </asp:TableCell>
  </asp:TableRow>
</asp:Table>
<gt:gtGridView ID="grdXLBJDMX" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="50" Width="100%">
  <Columns>
    <gt:gtGridView_Column DataField="XLXSBJDMX_XSSX" HeaderText="序号" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_XLXHID" HeaderText="型号" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_XLGGID" HeaderText="规格" />
    <gt:gtGridView_Column DataField="XLBZ" HeaderText="标准" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_DYDJID" HeaderText="电压等级" />
    <gt:gtGridView_Column DataField="XLYS" HeaderText="颜色" />
    <gt:gtGridView_Column DataField="XLXSBJDMX_BJCP" HeaderText="报价产品" />
  </Columns>
</gt:gtGridView>
<asp:HiddenField ID="txtPLSZYZList" runat="server" />
<asp:HiddenField ID="txtTZZ" runat="server" />
<asp:HiddenField ID="txtPLSZAll" runat="server" />
</asp:Content>
