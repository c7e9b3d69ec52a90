using System;
using AutoMapper;
using Core.BaseForm;
using Microsoft.Practices.Unity;
using MyLibrary;
using PrePay.Interface.AutoMapperProfile;
using PrePay.Interface.Service;
using PrePay.Repository;
using PrePay.Service;
using codDepartNameT.Interface.Service;
using codDepartNameT.Repository;
using codDepartNameT.Service;
using codPlanCodeT.Interface.Service;
using codPlanCodeT.Repository;
using codPlanCodeT.Service;

namespace PrePay.Web
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            // 頁面 [Dependency] 屬性所需的服務，由 basePage 自 Application 取得容器注入
            string connectionString = ConfigExt.GetConnectionString(EnumExt.ConfigEnum.LocalhostType);
            var container = new UnityContainer();
            container.RegisterInstance<ItsbPrePayService>(new tsbPrePayService(new tsbPrePayRepository(connectionString, "SQLServer")));
            container.RegisterInstance<IcodPlanCodeService>(new codPlanCodeService(new codPlanCodeRepository(connectionString, "SQLServer")));
            container.RegisterInstance<IcodDepartNameService>(new codDepartNameService(new codDepartNameRepository(connectionString, "SQLServer")));
            Application[basePage.ContainerKey] = container;

            Mapper.AddProfile(new tsbPrePayProfile());
        }
    }
}
