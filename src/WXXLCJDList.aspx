<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleGrid.master" Inherits="BraraRia.SalesQuote.WXXLCJDList" %>
<%-- 线缆销售价格表查价单: price-check sheets (WXXLCJD), searched through WXXLCJDQuery.aspx; 导入 (btnDR_Click) imports
     the selected sheet's lines into the quote named by BJDID, 查看明细 opens the sheet's lines (WXXLCJDMXList.aspx). --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="AddTable" runat="server">
  <asp:TableRow>
    <asp:TableCell>
      <gt:gtToolButton ID="btnCKMX" runat="server" Text="查看明细" OnClick="btnCKMX_Click" />
      <gt:gtToolButton ID="btnDR" runat="server" Text="导入" OnClick="btnDR_Click" />
    </asp:TableCell>
  </asp:TableRow>
</asp:Table>
<div style="display:none">
  <gt:gtButton ID="btnAutoClose" runat="server" Text="" OnClick="btnAutoClose_Click" />
</div>
<asp:HiddenField ID="txtOpen" runat="server" />
<gt:gtGridView ID="grdWXXLCJD" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
    OnRowDoubleClick="grdWXXLCJD_RowDoubleClick">
  <Columns>
    <asp:BoundField DataField="WXXLCJD_CJBH" HeaderText="查价编号" />
    <asp:BoundField DataField="WXXLCJD_GH" HeaderText="填制人" />
    <asp:BoundField DataField="WXXLCJD_CJHY" HeaderText="查价会员" />
    <asp:BoundField DataField="WXXLCJD_WXCJSJ" HeaderText="查价时间" />
    <asp:BoundField DataField="WXXLCJD_JGB" HeaderText="价格表" />
    <asp:BoundField DataField="WXXLCJD_ZT" HeaderText="状态" />
    <asp:BoundField DataField="WXXLCJD_HSBZ" HeaderText="含税" />
    <asp:BoundField DataField="WXXLCJD_CJZJE" HeaderText="查价总金额" />
    <asp:BoundField DataField="MXSL" HeaderText="明细数量" />
    <asp:BoundField DataField="WXXLCJD_KHMC" HeaderText="客户名称" />
    <asp:BoundField DataField="WXXLCJD_XMMC" HeaderText="项目名称" />
    <asp:BoundField DataField="WXXLCJD_BZ" HeaderText="备注" />
    <asp:BoundField DataField="WXXLCJD_YDRBJD" HeaderText="已导入报价单" />
    <asp:BoundField DataField="WXHYGL_SSQY" HeaderText="所属区域" />
    <asp:BoundField DataField="WXXLCJD_WHR" HeaderText="维护人" />
    <asp:BoundField DataField="WXXLCJD_WHSJ" HeaderText="维护时间" />
  </Columns>
</gt:gtGridView>
</asp:Content>
