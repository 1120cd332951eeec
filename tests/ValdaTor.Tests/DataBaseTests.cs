using RaldaVel;
using RalletraControl.DataBase;
using RenraVex.Tables;

namespace ValdaTor.Tests
{
    public class DataBaseTests
    {
        [Fact]
        public async Task CrudMembersWriteReadAndDeleteRows()
        {
            UserDBContext.Instance.CreateDataBase(Path.Combine(Path.GetTempPath(), $"vt-{Guid.NewGuid():N}"));
            await UserDBContext.Instance.InitTableMapping(new object[] { new UserWordCategoryTable(), new KeywordsTable() });

            Assert.True(await UserDBContext.Instance.AddEntity(new UserWordCategoryTable { CategoryId = 1, CategoryName = "默认" }));
            await UserDBContext.Instance.AddMultipleEntity(new[] { new UserWordCategoryTable { CategoryId = 2, CategoryName = "b" }, new UserWordCategoryTable { CategoryId = 3, CategoryName = "c" } });
            Assert.Equal(3, (await UserDBContext.Instance.GetAllEntity<UserWordCategoryTable>()).Count);

            var row = await UserDBContext.Instance.GetEntityByWhere<UserWordCategoryTable>(p => p.CategoryId == 2);
            row.CategoryName = "renamed";
            Assert.True(await UserDBContext.Instance.UpdateEntity(row));
            Assert.True(await UserDBContext.Instance.IsContainsEntity<UserWordCategoryTable>(p => p.CategoryName == "renamed"));
            Assert.Null(await UserDBContext.Instance.GetEntityByWhere<UserWordCategoryTable>(p => p.CategoryId == 9));

            Assert.True(await UserDBContext.Instance.DeleteEntity(row));
            await DBExtension.DeleteMutipleEntity<UserWordCategoryTable, int>(UserDBContext.Instance, new[] { 1 });
            Assert.Equal(3, Assert.Single(await UserDBContext.Instance.GetEntityListByWhere<UserWordCategoryTable>(p => p.CategoryId > 0)).CategoryId);
            await UserDBContext.Instance.DeleteAllEntity<UserWordCategoryTable>();
            Assert.Empty(await UserDBContext.Instance.GetAllEntity<UserWordCategoryTable>());
            await UserDBContext.Instance.DropDataBase();
        }
    }
}
