-- Stand-in for the shop's database (WordPress with WooCommerce): only the tables and
-- columns that Interface_Actualiza_Estatus and its views use, with a few sample products.
create table if not exists wp_posts (
  ID bigint unsigned not null auto_increment primary key,
  post_status varchar(20) not null default 'publish',
  post_modified_gmt datetime not null,
  post_type varchar(20) not null default 'post'
);
create table if not exists wp_wc_product_meta_lookup (
  product_id bigint not null primary key,
  sku varchar(100) default '',
  stock_quantity double default null,
  stock_status varchar(100) default 'instock'
);
delete from wp_wc_product_meta_lookup;
delete from wp_posts;
insert into wp_posts values
  (1, 'draft',   utc_timestamp() - interval 90 day, 'product'),
  (2, 'publish', utc_timestamp() - interval 90 day, 'product'),
  (3, 'publish', utc_timestamp() - interval 2 day,  'product'),
  (4, 'publish', utc_timestamp() - interval 90 day, 'product');
insert into wp_wc_product_meta_lookup values
  (1, 'A-1', 5, 'instock'),
  (2, 'A-2', 0, 'outofstock'),
  (3, 'A-3', 0, 'outofstock'),
  (4, 'A-4', 8, 'instock');
