using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace NorbeVio.Data.Migrations
{
    [DbContext(typeof(FakturaDbContext))]
    [Migration("20261006185905_Erstanlage")]
    public partial class Erstanlage : Migration
    {
    }
}
