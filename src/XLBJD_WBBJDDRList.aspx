<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleGrid.master" Inherits="BraraRia.SalesQuote.XLBJD_WBBJDDRList" %>
<%-- 外部线缆产品导入: the imported external bid sheets of a quote. Class in XLBJD_WBBJDDR_List.aspx.cs. --%>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="ButtonTable" runat="server">
  <asp:TableRow>
    <asp:TableCell>
      <gt:gtToolButton ID="btnFZNRDR" runat="server" Text="复制内容导入" OnClick="btnFZNRDR_Click" />
      <gt:gtToolButton ID="btnWBBJDMX" runat="server" Text="查看外部报价单明细" OnClick="btnWBBJDMX_Click" />
      <gt:gtToolButton ID="btnSCDRNR" runat="server" Text="删除导入内容" OnClick="btnSCDRNR_Click" />
      <gt:gtToolButton ID="btnXHTH" runat="server" Text="型号替换" OnClick="btnXHTH_Click" />
    </asp:TableCell>
  </asp:TableRow>
</asp:Table>
<div style="display:none">
  <gt:gtButton ID="btnCallBack" runat="server" Text="" OnClick="btnCallBack_Click" />
  <gt:gtButton ID="btnCallBack1" runat="server" Text="" OnClick="btnCallBack_Click" />
  <gt:gtButton ID="btnCallBack2" runat="server" Text="" OnClick="btnCallBack2_Click" />
  <gt:gtButton ID="btnOpenMXByFZNR" runat="server" Text="" OnClick="btnOpenMXByFZNR_Click" />
  <gt:gtButton ID="btnAutoClose" runat="server" Text="" OnClick="btnAutoClose_Click" />
  <gt:gtButton ID="btnOpenFZR" runat="server" Text="" OnClick="btnOpenFZR_Click" />
</div>
<asp:HiddenField ID="txtOpen" runat="server" />
<asp:HiddenField ID="txtSource" runat="server" />
<asp:HiddenField ID="txtTimeSpan" runat="server" />
<asp:HiddenField ID="txtIsWebCtrl" runat="server" Value="N" />
<gt:gtGridView ID="ContentGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"
    OnRowDoubleClick="ContentGrid_RowDoubleClick">
  <Columns>
    <asp:BoundField DataField="XLWBBJDML_WBBJDID" HeaderText="外部报价单ID" />
    <asp:BoundField DataField="XLWBBJDML_WBBJDMC" HeaderText="外部报价单名称" />
    <asp:BoundField DataField="HTBH" HeaderText="合同编号" />
    <asp:BoundField DataField="HTMC" HeaderText="合同名称" />
    <asp:BoundField DataField="XLWBBJDML_EXCEL" HeaderText="Excel文件" />
    <asp:BoundField DataField="XLWBBJDML_SHEET" HeaderText="工作表" />
    <asp:BoundField DataField="XLWBBJDML_MLFZH" HeaderText="分组号" />
    <asp:BoundField DataField="XLWBBJDML_FSXH" HeaderText="分次序号" />
    <asp:BoundField DataField="XLWBBJDML_FS" HeaderText="分次数" />
    <asp:BoundField DataField="XLWBBJDML_DRSJ" HeaderText="导入时间" />
    <asp:BoundField DataField="XLWBBJDML_WHR" HeaderText="维护人" />
    <asp:BoundField DataField="XLWBBJDML_WHSJ" HeaderText="维护时间" />
  </Columns>
</gt:gtGridView>
</asp:Content>
