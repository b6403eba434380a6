<%@ Page Language="C#" MasterPageFile="~/stubs/MasterSingleGrid.master" Inherits="BraraRia.SalesQuote.ZDFXList" %>
<%-- 撞单分析查询: the quotes that collide with the base quote (BJDID, or the query's 报价单号(被撞)) by the reasons the
     query page passes (ZDYY) and the thresholds typed here. 重新查询 re-runs with the thresholds, 确认/取消确认 set or clear the
     base quote's collision check, a double click opens the other quote. The threshold cells (td*) are hidden by the
     collision settings (XLXSBJPZ 100860068). --%>
<asp:Content ID="ContentMain" ContentPlaceHolderID="MainContent" runat="server">
<asp:Table ID="ButtonTable" runat="server">
  <asp:TableRow>
    <asp:TableCell><gt:gtToolButton ID="btnCXCX" runat="server" Text="重新查询" OnClick="btnCXCX_Click" /></asp:TableCell>
    <asp:TableCell><gt:gtToolButton ID="btnQD" runat="server" Text="确认" OnClick="btnQD_Click" /></asp:TableCell>
    <asp:TableCell><gt:gtToolButton ID="btnQX" runat="server" Text="取消确认" OnClick="btnQX_Click" /></asp:TableCell>
  </asp:TableRow>
</asp:Table>
<table>
  <tr>
    <td id="tdlblBZKH" runat="server"><gt:gtLabel ID="lblBZKH" runat="server" Text="被撞客户：" /></td>
    <td id="tdtxtBZKH" runat="server"><gt:gtTextBox ID="txtBZKH" runat="server" Width="220px" /></td>
    <td id="tdlblBZXM" runat="server"><gt:gtLabel ID="lblBZXM" runat="server" Text="被撞项目：" /></td>
    <td id="tdtxtBZXM" runat="server"><gt:gtTextBox ID="txtBZXM" runat="server" Width="220px" /></td>
    <td id="tdlblCZCFGS" runat="server"><gt:gtLabel ID="lblCZCFGS" runat="server" Text="词组重复个数≥" /></td>
    <td id="tdtxtCZCFGS" runat="server"><gt:gtNumTextBox ID="txtCZCFGS" runat="server" DecimalPlaces="0" Width="60px" /></td>
  </tr>
  <tr>
    <td id="tdlblCPCFGS" runat="server"><gt:gtLabel ID="lblCPCFGS" runat="server" Text="产品重复个数≥" /></td>
    <td id="tdtxtCPCFGS" runat="server"><gt:gtNumTextBox ID="txtCPCFGS" runat="server" DecimalPlaces="0" Width="60px" /></td>
    <td id="tdlblCPCFBL" runat="server"><gt:gtLabel ID="lblCPCFBL" runat="server" Text="产品重复比例(%)≥" /></td>
    <td id="tdtxtCPCFBL" runat="server"><gt:gtNumTextBox ID="txtCPCFBL" runat="server" Width="60px" /></td>
    <td id="tdlblXHGGCFBL" runat="server"><gt:gtLabel ID="lblXHGGCFBL" runat="server" Text="型号规格重复比例(%)≥" /></td>
    <td id="tdtxtXHGGCFBL" runat="server"><gt:gtNumTextBox ID="txtXHGGCFBL" runat="server" Width="60px" /></td>
  </tr>
  <tr>
    <td id="tdlblCPSLCFGS" runat="server"><gt:gtLabel ID="lblCPSLCFGS" runat="server" Text="产品+数量重复个数≥" /></td>
    <td id="tdtxtCPSLCFGS" runat="server"><gt:gtNumTextBox ID="txtCPSLCFGS" runat="server" DecimalPlaces="0" Width="60px" /></td>
    <td id="tdlblCPSLCFBL" runat="server"><gt:gtLabel ID="lblCPSLCFBL" runat="server" Text="产品+数量重复比例(%)≥" /></td>
    <td id="tdtxtCPSLCFBL" runat="server"><gt:gtNumTextBox ID="txtCPSLCFBL" runat="server" Width="60px" /></td>
    <td id="tdlblGGSLCFGS" runat="server"><gt:gtLabel ID="lblGGSLCFGS" runat="server" Text="规格+数量重复个数≥" /></td>
    <td id="tdtxtGGSLCFGS" runat="server"><gt:gtNumTextBox ID="txtGGSLCFGS" runat="server" DecimalPlaces="0" Width="60px" /></td>
    <td id="tdlblGGSLCFBL" runat="server"><gt:gtLabel ID="lblGGSLCFBL" runat="server" Text="规格+数量重复比例(%)≥" /></td>
    <td id="tdtxtGGSLCFBL" runat="server"><gt:gtNumTextBox ID="txtGGSLCFBL" runat="server" Width="60px" /></td>
  </tr>
</table>
<asp:HiddenField ID="txtInfo" runat="server" />
<asp:HiddenField ID="txtCPCFXLBZ" runat="server" />
<gt:gtGridView ID="grdContentGrid" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" Width="100%" OnRowDoubleClick="grdContentGrid_RowDoubleClick">
<Columns>
<gt:gtGridView_Column DataField="XLXSBJD_BJDID" HeaderText="报价单号" />
<gt:gtGridView_Column DataField="ZDLX" HeaderText="撞单类型" />
<gt:gtGridView_Column DataField="XLXSBJD_BJRQ" HeaderText="报价日期" DataFormatString="{0:yyyy-MM-dd}" />
<gt:gtGridView_Column DataField="XLXSBJD_KH" HeaderText="客户" />
<gt:gtGridView_Column DataField="XLXSBJD_KHLXR" HeaderText="客户联系人" />
<gt:gtGridView_Column DataField="XLXSBJD_LXDH" HeaderText="联系电话" />
<gt:gtGridView_Column DataField="XLXSBJD_XMMC" HeaderText="项目名称" />
<gt:gtGridView_Column DataField="XLXSBJD_TXY" HeaderText="销售员" />
<gt:gtGridView_Column DataField="XLXSBJD_SQR" HeaderText="申请人" />
<gt:gtGridView_Column DataField="XLXSBJD_ZJE" HeaderText="总金额" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="YFK" HeaderText="已反馈" />
<gt:gtGridView_Column DataField="SL" HeaderText="产品个数" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="CZXTGS" HeaderText="词组相同个数" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="CZXTNR" HeaderText="相同词组" />
<gt:gtGridView_Column DataField="sameBJCPS" HeaderText="相同产品个数" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="CPCFBL" HeaderText="产品重复比例(%)" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="sameBJCPSLS" HeaderText="产品+数量相同个数" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="sameBJCPSLBL" HeaderText="产品+数量重复比例(%)" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="sameBJGGSLS" HeaderText="规格+数量相同个数" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="sameBJGGSLSBL" HeaderText="规格+数量重复比例(%)" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="GGXHCFBL" HeaderText="型号规格重复比例(%)" ItemStyle-HorizontalAlign="Right" />
<gt:gtGridView_Column DataField="BAXMKH" HeaderText="备案项目客户" />
<gt:gtGridView_Column DataField="YXXM_TXY" HeaderText="备案项目销售员" />
<gt:gtGridView_Column DataField="YXXM_BARQS" HeaderText="备案日期始" DataFormatString="{0:yyyy-MM-dd}" />
<gt:gtGridView_Column DataField="YXXM_BARQZ" HeaderText="备案日期止" DataFormatString="{0:yyyy-MM-dd}" />
<gt:gtGridView_Column DataField="XLXSBJD_BZ" HeaderText="备注" />
<gt:gtGridView_Column DataField="XLXSBJD_WHR" HeaderText="维护人" />
<gt:gtGridView_Column DataField="XLXSBJD_WHSJ" HeaderText="维护时间" DataFormatString="{0:yyyy-MM-dd HH:mm:ss}" />
</Columns>
</gt:gtGridView>
</asp:Content>
